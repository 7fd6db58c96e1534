/*
 * Reorders a DevExpress grid's rows by how well a cell matches the search box text. On load it
 * picks the first column flagged as numeric sort column and the first flagged as text sort column,
 * and switches every column to custom sorting so comparisons go through the CustomColumnSort
 * handler. Each filter change clears all sort orders and, when there is search text, sorts
 * ascending by the numeric column if the text parses as an int, else by the text column. The
 * comparer puts values starting with the search text first, then values containing it, then the
 * rest.
 */
using DevExpress.Data;
using DevExpress.Xpf.Grid;
using DevExpress.XtraGrid;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;


namespace VELVAVIK.Framework.WPF.Behaviors
{
    /// <summary>
    /// Zweck:
    /// Hiermit wird erreicht, dass die Suchergebnisse nach Relevanz sortiert werden. 
    /// Die Suche nach einer eindeutigen Zeichenkette (z. B. Kundennummer), sollte dann ein Ergebnis liefern, 
    /// welches bei der aktuellen Suche (Other Field) entsprechend des Minimum-Substring-Matchings ein Ergebnis.
    /// </summary>
    public class DataViewSortSearchResultsBehavior : Behavior<TableView>
    {
        #region Fields

        /// <summary>
        /// Set in DataControl_Loaded; each stays null when no column carries its flag, and the
        /// filter handler then skips that column.
        /// </summary>
        private GridColumn _numberColumn;
        private GridColumn _textColumn;

        #endregion


        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();

            ((GridControl)AssociatedObject.DataControl).CustomColumnSort += DataViewSortSearchResultsBehavior_CustomColumnSort;
            AssociatedObject.DataControl.FilterChanged += DataControl_FilterChanged;
            AssociatedObject.DataControl.Loaded += DataControl_Loaded;
        }

        protected override void OnDetaching()
        {
            ((GridControl)AssociatedObject.DataControl).CustomColumnSort -= DataViewSortSearchResultsBehavior_CustomColumnSort;
            AssociatedObject.DataControl.FilterChanged -= DataControl_FilterChanged;
            AssociatedObject.DataControl.Loaded -= DataControl_Loaded;

            base.OnDetaching();
        }




        private void DataControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first flagged column counts; flags on further columns are ignored.
            _numberColumn = ((GridControl)AssociatedObject.DataControl).Columns.Where(c => GetIsNumericSearchSortColumn(c)).FirstOrDefault();
            _textColumn = ((GridControl)AssociatedObject.DataControl).Columns.Where(c => GetIsTextSearchSortColumn(c)).FirstOrDefault();

            // Sortierung auf ColumnSortMode.Custom umstellen, damit die Sortierung über das Event DataViewSortSearchResultsBehavior_CustomColumnSort stattfindet
            foreach (GridColumn col in ((GridControl)AssociatedObject.DataControl).Columns)
            {
                col.SortMode = ColumnSortMode.Custom;
            }
        }

        private void DataViewSortSearchResultsBehavior_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            // Without a search control or with a null value the comparison is left unhandled, and
            // the grid orders those rows itself.
            if (AssociatedObject.SearchControl != null && e.Value1 != null && e.Value2 != null)
            {
                if (!string.IsNullOrEmpty(AssociatedObject.SearchControl.SearchText))
                {
                    // Both the search text and the values are lowered, so the match ignores case.
                    string searchText = AssociatedObject.SearchControl.SearchText.ToLower();
                    int positionV1 = e.Value1.ToString().ToLower().IndexOf(searchText);
                    int positionV2 = e.Value2.ToString().ToLower().IndexOf(searchText);

                    // Example with search "12": "123" has position 0 and "5120" has position 1, so
                    // "123" comes first.
                    if (positionV1 == 0 && positionV2 != 0)
                    {
                        e.Result = -1;
                    }
                    else if (positionV1 != 0 && positionV2 == 0)
                    {
                        e.Result = 1;
                    }
                    else if (positionV1 > 0 && positionV2 == -1)
                    {
                        e.Result = -1;
                    }
                    else if (positionV1 == -1 && positionV2 > 0)
                    {
                        e.Result = 1;
                    }
                    else
                    {
                        // Same rank on both sides, such as two prefix matches or two non-matches,
                        // falls back to ordinary ordering of the raw values.
                        e.Result = Comparer.Default.Compare(e.Value1, e.Value2);
                    }

                    // Marked handled only when there is search text; with an empty search the
                    // grid's default comparison applies.
                    e.Handled = true;
                }
            }
        }

        private void DataControl_FilterChanged(object sender, RoutedEventArgs e)
        {
            foreach (var column in ((GridControl)AssociatedObject.DataControl).Columns)
            {
                // All sort orders are cleared first so any previous sort is replaced by the search
                // ranking or, without search text, no sort at all.
                column.SortOrder = ColumnSortOrder.None;
            }

            if (AssociatedObject.SearchControl != null && !string.IsNullOrEmpty(AssociatedObject.SearchControl.SearchText))
            {
                int number;

                // Example: "4711" parses as int and sorts the numeric column; "Meier" does not and
                // sorts the text column.
                if (_numberColumn != null && int.TryParse(AssociatedObject.SearchControl.SearchText, out number))
                {
                    _numberColumn.SortOrder = ColumnSortOrder.Ascending;
                }
                else if (_textColumn != null)
                {
                    _textColumn.SortOrder = ColumnSortOrder.Ascending;
                }
            }
        }

        #endregion


        #region Property Backings

        /// <summary>
        /// Attached flag that marks a grid column; it is read only in DataControl_Loaded, so it
        /// must be set before the grid loads.
        /// </summary>
        public static readonly DependencyProperty IsTextSearchSortColumnProperty =
            DependencyProperty.RegisterAttached("IsTextSearchSortColumn", typeof(bool), typeof(DataViewSortSearchResultsBehavior));

        public static bool GetIsTextSearchSortColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsTextSearchSortColumnProperty);
        }

        public static void SetIsTextSearchSortColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTextSearchSortColumnProperty, value);
        }


        public static readonly DependencyProperty IsNumericSearchSortColumnProperty =
            DependencyProperty.RegisterAttached("IsNumericSearchSortColumn", typeof(bool), typeof(DataViewSortSearchResultsBehavior));

        public static bool GetIsNumericSearchSortColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNumericSearchSortColumnProperty);
        }

        public static void SetIsNumericSearchSortColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNumericSearchSortColumnProperty, value);
        }

        #endregion
    }
}
