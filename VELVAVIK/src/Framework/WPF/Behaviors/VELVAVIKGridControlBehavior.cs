/*
 * The IsActive attached property switches on a bundle of grid behaviors. Setting it true attaches
 * one instance of this behavior, which waits for the grid's Loaded event. Then, once per instance,
 * it adds the companion behaviors the grid still lacks and hooks the view's context menu. Setting
 * it false removes the instance, and OnDetaching unhooks both handlers. Column header menus lose
 * the column chooser, and also lose their grouping items when grouping is disabled.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class VELVAVIKGridControlBehavior
    : Behavior<GridControl>
    {
        #region Constructor

        public VELVAVIKGridControlBehavior()
        { }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Unset, the value is false and the callback fires only on a change, so setting false on a
        /// fresh grid does nothing.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(VELVAVIKGridControlBehavior),
                new UIPropertyMetadata(OnIsActiveChanged));

        #endregion

        #region Private Fields

        /// <summary>
        /// Holds the same object as AssociatedObject.
        /// </summary>
        private GridControl _gridControl;
        /// <summary>
        /// Null when the view is not a GridViewBase, which leaves the grouping menu items in place.
        /// </summary>
        private GridViewBase _tableView;
        /// <summary>
        /// Makes Initialize run once and tells OnDetaching whether the menu handler was hooked.
        /// </summary>
        private bool _isInitialized;

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();

            _gridControl = AssociatedObject;
            // Attaching alone changes nothing; the view is read and the companions are added on
            // Loaded.
            _gridControl.Loaded += GridControl_Loaded;
        }

        protected override void OnDetaching()
        {
            _gridControl.Loaded -= GridControl_Loaded;
            // The menu handler exists only if the grid loaded at least once while this instance
            // was attached.
            if (_isInitialized)
                _gridControl.View.ShowGridMenu -= View_ShowGridMenu;
            base.OnDetaching();
        }

        #endregion

        #region Private Methods

        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Read again on every Loaded, but Initialize returns at once after its first run.
            _tableView = _gridControl.View as GridViewBase;
            Initialize();
        }

        private void Initialize()
        {
            // Loaded can fire again when the grid leaves and re-enters the visual tree, so this
            // flag stops companions and the menu handler from being added twice.
            if (_isInitialized)
                return;

            _isInitialized = true;

            // Each companion is added only if no behavior of its type is attached, so one declared
            // in XAML is kept rather than duplicated; this one, the next and the checkbox
            // selection one have no further condition.
            if (!Interaction.GetBehaviors(_gridControl).OfType<NavigationSearchBehavior>().Any())
                Interaction.GetBehaviors(_gridControl).Add(new NavigationSearchBehavior());

            if (!Interaction.GetBehaviors(_gridControl).OfType<ColumnPositionFixedBehavior>().Any())
                Interaction.GetBehaviors(_gridControl).Add(new ColumnPositionFixedBehavior());

            // The remaining companions also need their own attached flag on the grid, read only
            // here, so a flag set after the first Loaded is not picked up.
            if (!Interaction.GetBehaviors(_gridControl).OfType<GridControlColumnEditorBehavior>().Any() &&
                GridControlColumnEditorBehavior.GetIsColumnEditorActive(_gridControl))
                Interaction.GetBehaviors(_gridControl).Add(new GridControlColumnEditorBehavior());

            if (!Interaction.GetBehaviors(_gridControl).OfType<GridCheckBoxSelectionBehavior>().Any())
                Interaction.GetBehaviors(_gridControl).Add(new GridCheckBoxSelectionBehavior());

            // Print also needs the static DefaultShowPrintDialogMethod to be set before the grid
            // first loads.
            if (!Interaction.GetBehaviors(_gridControl).OfType<GridControlPrintBehavior>().Any() &&
                GridControlPrintBehavior.DefaultShowPrintDialogMethod != null &&
                GridControlPrintBehavior.GetIsEnabled(_gridControl))
                Interaction.GetBehaviors(_gridControl).Add(new GridControlPrintBehavior());

            if (!Interaction.GetBehaviors(_gridControl).OfType<CopyToClipboardBehavior>().Any() &&
                CopyToClipboardBehavior.GetIsActive(_gridControl))
                Interaction.GetBehaviors(_gridControl).Add(new CopyToClipboardBehavior());

            if (!Interaction.GetBehaviors(_gridControl).OfType<GridControlScrollRecoveryBehavior>().Any() &&
                GridControlScrollRecoveryBehavior.GetIsEnabled(_gridControl))
                Interaction.GetBehaviors(_gridControl).Add(new GridControlScrollRecoveryBehavior());

            if (!Interaction.GetBehaviors(_gridControl).OfType<GridControlFocusFirstOnScrolling>().Any()
                && GridControlFocusFirstOnScrolling.GetIsActive(_gridControl))
                Interaction.GetBehaviors(_gridControl).Add(new GridControlFocusFirstOnScrolling());

            if (!Interaction.GetBehaviors(_gridControl).OfType<GridControlRemoveColumnFilterIfColumnIsNotVisible>().Any()
                && GridControlRemoveColumnFilterIfColumnIsNotVisible.GetIsEnabled(_gridControl))
                Interaction.GetBehaviors(_gridControl).Add(new GridControlRemoveColumnFilterIfColumnIsNotVisible());

            _gridControl.View.ShowGridMenu += View_ShowGridMenu;
        }

        private void View_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            // Every other menu type passes through unchanged.
            if (e.MenuType != GridMenuType.Column) return;

            e.Customizations.Add(new RemoveBarItemAndLinkAction
            {
                ItemName = DefaultColumnMenuItemNamesBase.ColumnChooser
            });
            if (_tableView != null && !_tableView.AllowGrouping)
            {
                e.Customizations.Add(new RemoveBarItemAndLinkAction
                {
                    ItemName = DefaultColumnMenuItemNames.GroupColumn
                });
                e.Customizations.Add(new RemoveBarItemAndLinkAction
                {
                    ItemName = DefaultColumnMenuItemNames.GroupBox
                });
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Typed to GridControl, matching the casts of sender in OnIsActiveChanged.
        /// </summary>
        public static bool GetIsActive(GridControl obj)
        {
            return (bool)obj.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(GridControl obj, bool value)
        {
            obj.SetValue(IsActiveProperty, value);
        }

        private static void OnIsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This branch adds the behaviour and returns. Setting false falls through to
            // removal.
            if ((bool)e.NewValue && !Interaction.GetBehaviors((GridControl)sender).OfType<VELVAVIKGridControlBehavior>().Any())
            {
                Interaction.GetBehaviors((GridControl)sender).Add(new VELVAVIKGridControlBehavior());
                return;
            }

            // Also reached when true is set while an instance already exists; the NewValue check
            // below leaves it in place, and only the first instance found is removed.
            var behavior = Interaction.GetBehaviors((GridControl)sender).OfType<VELVAVIKGridControlBehavior>()
                 .FirstOrDefault();
            if (behavior != null && !(bool)e.NewValue)
                Interaction.GetBehaviors((GridControl)sender).Remove(behavior);
        }

        #endregion

    }
}
