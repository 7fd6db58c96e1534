/*
 * Tree list counterpart of the grid behavior. The IsActive attached property attaches or removes
 * one instance of this behavior. On the control's first Loaded, that instance adds a column editor
 * behavior if none is attached, conditionally adds the hidden-column filter behavior, and hooks
 * the view's context menu. OnDetaching unhooks those handlers. Column header menus lose only the
 * column chooser item.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class VELVAVIKTreeListControlBehavior
    : Behavior<TreeListControl>
    {
        #region Constructor

        public VELVAVIKTreeListControlBehavior()
        { }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Unset, the value is false, so the callback runs only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(VELVAVIKTreeListControlBehavior),
                new UIPropertyMetadata(OnIsActiveChanged));

        #endregion

        #region Private Fields

        private TreeListControl _treeListControl;
        /// <summary>
        /// Captured on Loaded and used by OnDetaching to unhook the menu handler.
        /// </summary>
        private TreeListView _treeListView;
        /// <summary>
        /// Guards Initialize against repeated Loaded events and tells OnDetaching whether the
        /// handler exists.
        /// </summary>
        private bool _isInitialized;

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();

            _treeListControl = AssociatedObject;
            _treeListControl.Loaded += TreeListControl_Loaded;
        }

        protected override void OnDetaching()
        {
            _treeListControl.Loaded -= TreeListControl_Loaded;
            // Skipped when the control never loaded, since then nothing was hooked and
            // _treeListView is still null.
            if (_isInitialized)
                _treeListView.ShowGridMenu -= View_ShowGridMenu;
            base.OnDetaching();
        }

        #endregion

        #region Private Methods

        private void TreeListControl_Loaded(object sender, RoutedEventArgs e)
        {
            _treeListView = _treeListControl.View;
            Initialize();
        }

        private void Initialize()
        {
            // Loaded may fire more than once, so companions and the handler are added on the first
            // run only.
            if (_isInitialized)
                return;

            _isInitialized = true;

            // Added with no attached-flag check, unlike the grid version, which also requires
            // GetIsColumnEditorActive.
            if (!Interaction.GetBehaviors(_treeListControl).OfType<GridControlColumnEditorBehavior>()
                .Any())
                Interaction.GetBehaviors(_treeListControl).Add(new GridControlColumnEditorBehavior());

            // Needs the control's own attached flag, read once here; skipped if a behavior of this
            // type is already attached.
            if (!Interaction.GetBehaviors(_treeListControl).OfType<GridControlRemoveColumnFilterIfColumnIsNotVisible>().Any()
                && GridControlRemoveColumnFilterIfColumnIsNotVisible.GetIsEnabled(_treeListControl))
                Interaction.GetBehaviors(_treeListControl).Add(new GridControlRemoveColumnFilterIfColumnIsNotVisible());
            _treeListControl.View.ShowGridMenu += View_ShowGridMenu;
        }

        private void View_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            // Row and other menus are left alone; grouping items are never removed here.
            if (e.MenuType != GridMenuType.Column) return;

            e.Customizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = DefaultColumnMenuItemNamesBase.ColumnChooser
            });
        }

        #endregion

        #region Public Methods

        public static bool GetIsActive(TreeListControl obj)
        {
            return (bool)obj.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(TreeListControl obj, bool value)
        {
            obj.SetValue(IsActiveProperty, value);
        }

        private static void OnIsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Setting true adds one instance when none is attached. Setting false removes the
            // first attached instance.
            if ((bool)e.NewValue && !Interaction.GetBehaviors((TreeListControl)sender).OfType<VELVAVIKTreeListControlBehavior>().Any())
            {
                Interaction.GetBehaviors((TreeListControl)sender).Add(new VELVAVIKTreeListControlBehavior());
                return;
            }

            // Reached on false, or on true when an instance already exists, in which case the
            // NewValue check keeps it.
            var behavior = Interaction.GetBehaviors((TreeListControl)sender).OfType<VELVAVIKTreeListControlBehavior>()
                 .FirstOrDefault();
            if (behavior != null && !(bool)e.NewValue)
                Interaction.GetBehaviors((TreeListControl)sender).Remove(behavior);
        }

        #endregion

    }
}
