/*
 * Adds a visible-columns section to a DevExpress grid's or tree list's column menu, with one check
 * item per column allowed in the column chooser, so users can show and hide columns from it.
 * OnAttached captures the view and column collection, then builds the section. Each change to the
 * column collection rebuilds it, and each opening of a grid menu copies the columns' Visible
 * values back into the check marks. A click never hides the last visible column, and it cannot
 * hide a column whose CanHideColumn value is false. The IsColumnEditorActive attached property
 * adds or removes the behavior on a GridControl.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF.Behaviors
{



    public class GridControlColumnEditorBehavior : Behavior<GridDataControlBase>
    {
        /// <summary>
        /// Default true; the change callback adds a behavior instance to the GridControl when the
        /// value becomes true and removes one when it becomes false.
        /// </summary>
        public static readonly DependencyProperty IsColumnEditorActiveProperty = DependencyProperty.RegisterAttached("IsColumnEditorActive", typeof(bool), typeof(GridControlColumnEditorBehavior), new UIPropertyMetadata(true, OnIsColumnEditorActiveChanged));
        /// <summary>
        /// Read per column in ChangeColumnVisibility: false keeps a visible column from being
        /// hidden through the menu, while showing a hidden column is unaffected.
        /// </summary>
        public static readonly DependencyProperty CanHideColumnProperty = DependencyProperty.RegisterAttached("CanHideColumn", typeof(bool), typeof(GridControlColumnEditorBehavior), new PropertyMetadata(true));

        private TreeListControl _treeListControl;
        private GridControl _gridControl;
        private DataViewBase _dataView;
        /// <summary>
        /// The menu header that holds the check items; it is created on the first
        /// RefreshColumnEditor and removed from the view's ColumnMenuCustomizations on detach.
        /// </summary>
        private BarItemMenuHeader _columnChooser;

        protected override void OnAttached()
        {
            base.OnAttached();

            _gridControl = AssociatedObject as GridControl;
            _treeListControl = AssociatedObject as TreeListControl;

            // The view is captured once here; RefreshColumnEditor adds its header to this view and
            // OnDetaching removes it again, so this must be set before the first refresh below.
            _dataView = _gridControl?.View ?? _treeListControl?.View;


            if (_gridControl != null)
            {
                _gridControl.Columns.CollectionChanged += Columns_CollectionChanged;
            }
            else if (_treeListControl != null)
            {
                _treeListControl.Columns.CollectionChanged += Columns_CollectionChanged;
            }
            else
            {
                // Only the two grid types are accepted; GetColumns relies on one of the two fields
                // being set.
                throw new NotSupportedException();
            }

            RefreshColumnEditor();
        }

        protected override void OnDetaching()
        {
            if (_gridControl != null)
            {
                _gridControl.Columns.CollectionChanged -= Columns_CollectionChanged;
            }
            else if (_treeListControl != null)
            {
                _treeListControl.Columns.CollectionChanged -= Columns_CollectionChanged;
            }
            _dataView.ShowGridMenu -= View_ShowGridMenu;
            _dataView.ColumnMenuCustomizations.Remove(_columnChooser);
            base.OnDetaching();
        }

        private void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
        {
            RefreshColumnEditor();
        }

        private void RefreshColumnEditor()
        {
            if (_columnChooser == null)
            {
                _columnChooser = new BarItemMenuHeader();
                _columnChooser.Content = "Sichtbare Spalten:";
                _dataView.ColumnMenuCustomizations.Add(_columnChooser);
            }

            // The array keeps the collection's order so it can be compared item by item with the
            // links currently in the header.
            ColumnBase[] availableColumns = GetColumns().Where(c => c.ShowInColumnChooser).ToArray();
            ColumnBase[] addedColumns = _columnChooser.ItemLinks.Select(l => l.Tag as ColumnBase).ToArray();

            // Wenn Aktueller Stand entspricht aktuell geshowtem, nichts tun
            if (availableColumns.SequenceEqual(addedColumns))
            {
                return;
            }

            // SequenceEqual is order-sensitive: with A, B and C listed, adding D or moving C
            // before A fails the test and rebuilds every item, while an unchanged collection keeps
            // the existing items and their click handlers.
            _columnChooser.ItemLinks.Clear();
            foreach (ColumnBase column in availableColumns)
            {
                BarCheckItem columnRow = new BarCheckItem();
                // Caption fallback is ColumnChooserHeaderCaption, then Header, then FieldName, and
                // a null or empty ToString counts as missing; with no chooser caption, Header
                // "Name" and FieldName "CustomerName" the item shows "Name".
                if (!string.IsNullOrEmpty(column.ColumnChooserHeaderCaption?.ToString()))
                {
                    columnRow.Content = column.ColumnChooserHeaderCaption;
                }
                else if(!string.IsNullOrEmpty(column.Header?.ToString()))
                {
                    columnRow.Content = column.Header;
                }
                else
                {
                    columnRow.Content = column.FieldName;
                }
                // The Tag links the item back to its column, and the equality check above, the
                // menu-open resync and the click handler all read it.
                columnRow.Tag = column;
                columnRow.IsChecked = column.Visible;
                columnRow.ItemClick += ChangeColumnVisibility;
               _columnChooser.ItemLinks.Add(columnRow);
            }

            // This runs on every rebuild; removing first keeps the handler subscribed once.
            _dataView.ShowGridMenu -= View_ShowGridMenu;
            _dataView.ShowGridMenu += View_ShowGridMenu;
        }

        private void View_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            RefreshSelectedColumns();
        }

        private void RefreshSelectedColumns()
        {
            // Keeps the marks correct when visibility changed outside this menu since the last
            // rebuild; an item whose Tag matches no current column keeps its old mark.
            foreach (BarCheckItem checkItem in _columnChooser.Items.Where(c => c is BarCheckItem).Select(c => (BarCheckItem)c).ToList())
            {
                ColumnBase column = GetColumns().Where(c => c == checkItem.Tag).FirstOrDefault();
                if (column != null)
                {
                    checkItem.IsChecked = column.Visible;
                }
            }
        }

        private void ChangeColumnVisibility(object sender, ItemClickEventArgs e)
        {
            BarCheckItem item= (BarCheckItem)sender;
            ColumnBase col = (ColumnBase)item.Tag;
            if (col != null)
            {
                //Schon sichtbar und min. 1 spalte bleibt sichtbar?
                if (!col.Visible || GetColumns().Where(c => c.Visible && c != col).Any())
                {
                    // Example: with A and B visible, clicking A passes because B stays visible,
                    // and A is hidden if CanHideColumn allows it. With only A visible the test
                    // fails, nothing changes and the event is not marked handled.
                    e.Handled = true;
                    if (GetCanHideColumn(col) && col.Visible)
                    {
                        col.Visible = false;
                    }
                    else if (!col.Visible)
                    {
                        col.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live collection, so each caller sees current membership and visibility
        /// rather than a copy.
        /// </summary>
        private IEnumerable<ColumnBase> GetColumns()
        {
            if (_gridControl != null)
            {
                return _gridControl.Columns;
            }
            else if (_treeListControl != null)
            {
                return _treeListControl.Columns;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public static bool GetIsColumnEditorActive(GridControl obj)
        {
            return (bool)obj.GetValue(IsColumnEditorActiveProperty);
        }

        public static void SetIsColumnEditorActive(GridControl obj, bool value)
        {
            obj.SetValue(IsColumnEditorActiveProperty, value);
        }

        private static void OnIsColumnEditorActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Adds a behavior only when none of this type is present, so repeated true values
            // don't stack instances.
            if ((bool)e.NewValue && !Interaction.GetBehaviors((GridControl)sender).OfType<GridControlColumnEditorBehavior>().Any())
            {
                Interaction.GetBehaviors((GridControl)sender).Add(new GridControlColumnEditorBehavior());
            }
            else if (!(bool)e.NewValue)
            {
                GridControlColumnEditorBehavior behavior = Interaction.GetBehaviors((GridControl)sender).OfType<GridControlColumnEditorBehavior>().FirstOrDefault();
                if (behavior != null)
                {
                    Interaction.GetBehaviors((GridControl)sender).Remove(behavior);
                }
            }
        }

        public static bool GetCanHideColumn(ColumnBase obj)
        {
            return (bool)obj.GetValue(CanHideColumnProperty);
        }

        public static void SetCanHideColumn(ColumnBase obj, bool value)
        {
            obj.SetValue(CanHideColumnProperty, value);
        }
    }
}
