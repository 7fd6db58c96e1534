/*
 * Reacts to sorting in a DevExpress GridControl by setting the focused row handle to 0. Unless a
 * table view retains its check-box selection, it also replaces the selection with the current
 * item. The view is read when the grid loads, and the sorting handler does nothing before that or
 * when the view is not a GridViewBase. The IsActive attached property adds or removes the behavior
 * on a GridControl.
 */
using DevExpress.Xpf.Grid;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class GridControlFocusFirstOnScrolling : Behavior<UIElement>
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(GridControlFocusFirstOnScrolling), new UIPropertyMetadata(true, OnIsActiveChanged));

        private GridControl _gridControl;
        private GridViewBase _tableView;

        protected override void OnAttached()
        {
            base.OnAttached();

            _gridControl = AssociatedObject as GridControl;
            _gridControl.Loaded += GridControl_Loaded;
            _gridControl.EndSorting += GridControl_EndSorting;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            _gridControl.Loaded -= GridControl_Loaded;
            _gridControl.EndSorting -= GridControl_EndSorting;
        }

        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Captured on Loaded rather than at attach; a view that isn't a GridViewBase leaves
            // the field null, which turns the sorting handler into a no-op.
            _tableView = _gridControl.View as GridViewBase;
        }

        private void GridControl_EndSorting(object sender, RoutedEventArgs e)
        {
            if (_tableView == null)
            {
                return;
            }

            _tableView.FocusedRowHandle = 0;
            // Bei Sortieren über den Spaltenkopf, Auswahl löschen und Fokus setzen
            if (!(_tableView is TableView tableView) || !(tableView.ShowCheckBoxSelectorColumn && tableView.RetainSelectionOnClickOutsideCheckBoxSelector))
            {
                // Selection is kept only for a TableView with both ShowCheckBoxSelectorColumn and
                // RetainSelectionOnClickOutsideCheckBoxSelector true; for example, a TableView
                // that shows the selector column but does not retain selection is cleared. The
                // null-conditional tolerates a null SelectedItems.
                _tableView.DataControl.SelectedItems?.Clear();
                _tableView.DataControl.SelectedItem = _tableView.DataControl.CurrentItem;
            }
        }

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
            // Adds at most one instance; a false value removes the first one found.
            if ((bool)e.NewValue && !Interaction.GetBehaviors((GridControl)sender).OfType<GridControlFocusFirstOnScrolling>().Any())
            {
                Interaction.GetBehaviors((GridControl)sender).Add(new GridControlFocusFirstOnScrolling());
            }
            else if (!(bool)e.NewValue)
            {
                GridControlFocusFirstOnScrolling behavior = Interaction.GetBehaviors((GridControl)sender).OfType<GridControlFocusFirstOnScrolling>().FirstOrDefault();
                if (behavior != null)
                {
                    Interaction.GetBehaviors((GridControl)sender).Remove(behavior);
                }
            }
        }
    }
}
