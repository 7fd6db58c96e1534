/*
 * Keeps up to three marked columns of a DevExpress GridControl in fixed places: one at visible
 * index 0, one at index 1 and one after every other visible column. Columns are marked with the
 * IsFirstColumn, IsSecondColumn and IsLastColumn attached properties. Once the grid is
 * initialized, the behavior binds its own VisibleColumns one-way to the view's VisibleColumns, and
 * each change of that value runs the repositioning. Only GridViewBase and TreeListView views are
 * accepted; any other view throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    /// <summary>
    /// Movable columns typically contain only one type of content.
    /// For example, a group of associated items, keys, etc.
    /// If the end-user rearranges the column,
    /// these lock icons will not be grouped with the other lock icons.
    /// Using the fixed column at visible index 0 solves this.
    /// taken from https://www.devexpress.com/Support/Center/Question/Details/A1161/grid-control-how-to-reposition-a-column-that-is-set-as-movable
    /// </summary>
    public class ColumnPositionFixedBehavior : Behavior<UIElement>
    {
        #region Dependency Properties

        /// <summary>
        /// The change callback runs whenever the bound value is replaced, and that is the only
        /// trigger for repositioning.
        /// </summary>
        public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register(
            "VisibleColumns",
            typeof(IEnumerable),
            typeof(ColumnPositionFixedBehavior),
            new FrameworkPropertyMetadata(null, OnVisibleColumnsChanged));

        /// <summary>
        /// Registered with GridColumn as owner and defaulting to false; set on columns and read by
        /// GetIsFirstColumn during setup.
        /// </summary>
        public static readonly DependencyProperty IsFirstColumnProperty =
            DependencyProperty.RegisterAttached("IsFirstColumn", typeof(bool), typeof(GridColumn));

        public static readonly DependencyProperty IsSecondColumnProperty =
            DependencyProperty.RegisterAttached("IsSecondColumn", typeof(bool), typeof(GridColumn));

        public static readonly DependencyProperty IsLastColumnProperty =
            DependencyProperty.RegisterAttached("IsLastColumn", typeof(bool), typeof(GridColumn));

        #endregion

        #region Fields

        private GridControl _gridControl;
        private GridColumn _firstColumn;
        private GridColumn _secondColumn;
        private GridColumn _lastColumn;
        private bool _isInitialized;

        #endregion

        #region Protected Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            // The associated element must be a GridControl: with any other element the cast yields
            // null and the subscription below throws.
            _gridControl = AssociatedObject as GridControl;
            _gridControl.Initialized += Grid_Initialized;

            // Called here and again on Initialized, because the view or columns may not exist yet
            // when the behavior attaches; setup waits until the grid is initialized. The flag keeps
            // the setup to one run.
            InitializeBehavior();
        }

        private void Grid_Initialized(object sender, EventArgs e)
        {
            InitializeBehavior();
        }

        protected override void OnDetaching()
        {
            _gridControl.Initialized -= Grid_Initialized;
            // Clearing the binding drops the link to the view so VisibleColumns changes no longer
            // reach this instance.
            BindingOperations.ClearBinding(this, VisibleColumnsProperty);
            base.OnDetaching();
        }

        #endregion

        #region Properties

        public IEnumerable VisibleColumns
        {
            get { return (IEnumerable)GetValue(VisibleColumnsProperty); }
            set { SetValue(VisibleColumnsProperty, value); }
        }

        private static void OnVisibleColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColumnPositionFixedBehavior)d).OnVisibleColumnsChanged(e);
        }

        #endregion

        #region Methods

        private void InitializeBehavior()
        {
            // Returns until the grid is initialized and after the first run. The flag is set
            // before the view check, so an unsupported view throws once and later calls do
            // nothing.
            if (_isInitialized || !_gridControl.IsInitialized) return;

            _isInitialized = true;
            if (_gridControl.View is GridViewBase)
            {
                BindingOperations.SetBinding(this, VisibleColumnsProperty, new Binding()
                {
                    Source = _gridControl.View,
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath(GridViewBase.VisibleColumnsProperty)
                });
            }
            else if (_gridControl.View is TreeListView)
            {
                BindingOperations.SetBinding(this, VisibleColumnsProperty, new Binding()
                {
                    Source = _gridControl.View,
                    Mode = BindingMode.OneWay,
                    Path = new PropertyPath(TreeListView.VisibleColumnsProperty)
                });
            }
            else
                throw new NotSupportedException($"Die View '{_gridControl.View}' wird nicht unterstützt!");

            // Only the first column carrying each flag is used, and the lookup runs once; with no
            // column marked the field stays null and that position is not managed.
            _firstColumn = _gridControl.Columns.Where(c => GetIsFirstColumn(c)).FirstOrDefault();
            _secondColumn = _gridControl.Columns.Where(c => GetIsSecondColumn(c)).FirstOrDefault();
            _lastColumn = _gridControl.Columns.Where(c => GetIsLastColumn(c)).FirstOrDefault();
        }

        private void OnVisibleColumnsChanged(DependencyPropertyChangedEventArgs e)
        {
            // The inequality checks skip assignments that would not move the column.
            if (_firstColumn != null && _firstColumn.VisibleIndex != 0)
            {
                _firstColumn.VisibleIndex = 0;
            }

            if (_secondColumn != null && _secondColumn.VisibleIndex != 1)
            {
                _secondColumn.VisibleIndex = 1;
            }

            if (_lastColumn != null)
            {
                // Walks the columns in collection order, moving the last column past any visible
                // other column whose index is at or above its own. Example with values as read at
                // each step: last column at 1, others at 2 then 3 give 3 and then 4.
                for (int i = 0; i < this._gridControl.Columns.Count; i++)
                {
                    if (_gridControl.Columns[i].Visible &&
                       _lastColumn.VisibleIndex <= _gridControl.Columns[i].VisibleIndex && _lastColumn != _gridControl.Columns[i])
                    {
                        _lastColumn.VisibleIndex = _gridControl.Columns[i].VisibleIndex + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Standard attached-property accessors, so the flags can be set on columns in XAML and
        /// read in InitializeBehavior.
        /// </summary>
        public static bool GetIsFirstColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFirstColumnProperty);
        }
        public static void SetIsFirstColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFirstColumnProperty, value);
        }

        public static bool GetIsSecondColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSecondColumnProperty);
        }
        public static void SetIsSecondColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSecondColumnProperty, value);
        }

        public static bool GetIsLastColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLastColumnProperty);
        }
        public static void SetIsLastColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLastColumnProperty, value);
        }

        #endregion
    }
}
