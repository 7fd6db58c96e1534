/*
 * Clears a grid's or tree list's filter on a column when that column is hidden. On attach it
 * copies the current column list and subscribes to each column's Visible property through a
 * DependencyPropertyDescriptor, and on detach it unsubscribes the same copied columns. Columns
 * added after attach are not watched.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class GridControlRemoveColumnFilterIfColumnIsNotVisible : Behavior<UIElement>
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(GridControlRemoveColumnFilterIfColumnIsNotVisible), new UIPropertyMetadata(true));

        private List<GridColumnBase> _columns;

        protected override void OnAttached()
        {
            base.OnAttached();
            AddVisibilityChangedEventHandlerToAllColumns();
        }

        protected override void OnDetaching()
        {
            foreach (var column in _columns)
            {
                // RemoveValueChanged must use the same property, component type and handler as
                // AddValueChanged; the descriptor keeps each column's handler referenced until it
                // is removed here.
                DependencyPropertyDescriptor.FromProperty(BaseColumn.VisibleProperty, typeof(GridColumnBase)).RemoveValueChanged(column, GridControlColumnVisibilityChanged);
            }
            base.OnDetaching();
        }

        private void AddVisibilityChangedEventHandlerToAllColumns()
        {
            // For an associated object that is neither grid type, columns stays null and the code
            // below throws.
            IEnumerable<GridColumnBase> columns = null;

            GridControl gridControl = this.AssociatedObject as GridControl;
            if (gridControl != null)
            {
                columns = gridControl.Columns;
            }

            TreeListControl treeListControl = this.AssociatedObject as TreeListControl;
            if (treeListControl != null)
            {
                columns = treeListControl.Columns;
            }

            // A snapshot, so OnDetaching removes handlers from exactly the columns that received
            // one here.
            _columns = columns.ToList();
            foreach (var column in _columns)
            {
                DependencyPropertyDescriptor.FromProperty(BaseColumn.VisibleProperty, typeof(GridColumnBase)).AddValueChanged(column, GridControlColumnVisibilityChanged);
            }
        }

        private void GridControlColumnVisibilityChanged(object sender, System.EventArgs eventArgs)
        {
            GridColumnBase gridColumn = sender as GridColumnBase;
            if (gridColumn != null)
            {
                // Only hiding matters; showing a column never touches the filter.
                if (!gridColumn.Visible)
                {
                    // The filter is read through the column's Parent, and a column whose parent is
                    // not a GridDataControlBase is ignored.
                    GridDataControlBase gridControl = gridColumn.Parent as GridDataControlBase;
                    if (gridControl != null)
                    {
                        // The test is a plain substring match: with FieldName "Name" and
                        // FilterString "[CustomerName] = 'x'" it passes and
                        // ClearColumnFilter("Name") is called.
                        if (gridControl.FilterString.Contains(gridColumn.FieldName))
                        {
                            RemoveColumnFilter(gridColumn.FieldName, gridControl);
                        }
                    }
                }
            }
        }

        private void RemoveColumnFilter(string fieldName, GridDataControlBase gridDataControlBase)
        {
            gridDataControlBase.ClearColumnFilter(fieldName);
        }

        public static bool GetIsEnabled(GridDataControlBase obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(GridDataControlBase obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }
    }
}
