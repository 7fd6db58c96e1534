/*
 * Adds type-to-find navigation to a DevExpress grid. Typed characters build a search string, and a
 * keystroke more than two seconds after the last change starts a new one. A string that parses as
 * an integer searches the column flagged numeric; any other string searches the column flagged
 * text. The first visible row whose cell starts with the string, ignoring case, is focused,
 * scrolled into view and has that prefix highlighted. Ctrl+Down and Ctrl+Up jump between matches.
 * Arrows, Escape, Enter, Tab, Ctrl+F, or a focus change made by anything other than this behavior
 * clear the search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class NavigationSearchBehavior : Behavior<UIElement>
    {
        GridControl _grid;
        DataViewBase _tableView;
        /// <summary>
        /// The first grid column flagged with IsNumericNavigationSearchColumn; further flagged
        /// columns are ignored.
        /// </summary>
        GridColumn _nummerColumn;
        /// <summary>
        /// The first grid column flagged with IsTextNavigationSearchColumn; further flagged columns
        /// are ignored.
        /// </summary>
        GridColumn _bezeichnungColumn;
        /// <summary>
        /// Time of the last change to the search string, used for the two-second restart window.
        /// </summary>
        DateTime _searchstringChanged;
        /// <summary>
        /// Row last focused by this behavior; its highlight is cleared when the search ends or
        /// moves.
        /// </summary>
        int _previousRowHandle;
        /// <summary>
        /// Row height measured once on first use and then cached for the behavior's lifetime.
        /// </summary>
        double _dataRowHeight;

        /// <summary>
        /// Whether the last search found a row; Ctrl+Up and Ctrl+Down act only while this is true.
        /// </summary>
        bool _isMatchRow;
        /// <summary>
        /// Set just before this behavior changes focus, so the resulting focus-change event does
        /// not end the search.
        /// </summary>
        bool _isCustomFocus;
        bool _isInitialized;

        string _searchingString;

        #region DependencyProperty

        public static readonly DependencyProperty IsTextNavigationSearchColumnProperty =
                DependencyProperty.RegisterAttached("IsTextNavigationSearchColumn", typeof(bool), typeof(NavigationSearchBehavior));

        public static readonly DependencyProperty IsNumericNavigationSearchColumnProperty =
            DependencyProperty.RegisterAttached("IsNumericNavigationSearchColumn", typeof(bool), typeof(NavigationSearchBehavior));

        #endregion

        private enum SearchParameter
        {
            Next,
            Previous
        };

        /// <summary>
        /// True exactly when the search string is non-empty and a column exists for its kind.
        /// </summary>
        bool IsInSearchMode
        {
            get
            {
                return SearchColumn != null;
            }
        }

        GridColumn SearchColumn { get; set; }

        /// <summary>
        /// Only a real change updates the timestamp and recomputes the column. Setting null
        /// therefore ends search mode.
        /// </summary>
        string SearchingString
        {
            get
            {
                return _searchingString;
            }
            set
            {
                if (_searchingString != value)
                {
                    _searchingString = value;
                    _searchstringChanged = DateTime.Now;

                    RefreshSearchColumn();
                }
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            _grid = AssociatedObject as GridControl;
            // The View or columns may not exist before the grid is initialized, so initialization
            // is retried on Initialized. _isInitialized prevents subscribing twice.
            _grid.Initialized += Grid_Initialized;

            InitializeBehavior();
        }

        /// <summary>
        /// Retries initialization once the grid reports Initialized, in case the View was not
        /// available at attach time.
        /// </summary>
        private void Grid_Initialized(object sender, EventArgs e)
        {
            InitializeBehavior();
        }

        protected override void OnDetaching()
        {
            _grid.Initialized -= Grid_Initialized;
            // Handlers are removed only if InitializeBehavior actually added them.
            if (_isInitialized)
            {
                _grid.PreviewTextInput -= Grid_PreviewTextInput;
                _grid.PreviewKeyDown -= Grid_PreviewKeyDown;
                _tableView.FocusedRowHandleChanged -= TableView_FocusedRowHandleChanged;
            }
            base.OnDetaching();
        }

        private void InitializeBehavior()
        {
            _tableView = _grid.View;
            // Runs at most once, and only when the grid is initialized and has a View.
            if (!_isInitialized && _tableView != null && _grid.IsInitialized)
            {
                _isInitialized = true;

                _grid.PreviewTextInput += Grid_PreviewTextInput;
                _grid.PreviewKeyDown += Grid_PreviewKeyDown;
                _tableView.FocusedRowHandleChanged += TableView_FocusedRowHandleChanged;

                _bezeichnungColumn = _grid.Columns.Where(c => GetIsTextNavigationSearchColumn(c)).FirstOrDefault();
                _nummerColumn = _grid.Columns.Where(c => GetIsNumericNavigationSearchColumn(c)).FirstOrDefault();
                _searchstringChanged = DateTime.Now;

                RefreshSearchColumn();
            }
        }

        /// <summary>
        /// A focus change that SetFocusedRowHandle did not make ends the search. A change that it
        /// did make only consumes the flag. The flag is also reset when no search is active.
        /// </summary>
        private void TableView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            if (!_isCustomFocus && IsInSearchMode)
            {
                SearchingString = null;

                ResetTextHighlight(_previousRowHandle);
            }
            else
            {
                _isCustomFocus = false;
            }
        }

        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsInSearchMode)
            {
                return;
            }

            // Ctrl+Down acts only after a successful match and when the focused row is not the
            // last visible one. Otherwise the key is left unhandled, and because of the else-if it
            // does not cancel the search.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Down)
            {
                if (_isMatchRow && _grid.GetRowVisibleIndexByHandle(_tableView.FocusedRowHandle) + 1 < _grid.VisibleRowCount)
                {
                    ResetTextHighlight(_tableView.FocusedRowHandle);
                    SetFocusedRowHandle(FindNextSearchMatch(_tableView.FocusedRowHandle, SearchParameter.Next));
                    // Highlighting waits for Render priority so the newly focused row's cell
                    // elements exist.
                    Dispatcher.BeginInvoke((Action)TextHighlightUpdate, System.Windows.Threading.DispatcherPriority.Render);

                    e.Handled = true;

                    return;
                }
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Up)
            {
                if (_isMatchRow && _grid.GetRowVisibleIndexByHandle(_tableView.FocusedRowHandle) - 1 >= 0)
                {
                    ResetTextHighlight(_tableView.FocusedRowHandle);
                    SetFocusedRowHandle(FindNextSearchMatch(_tableView.FocusedRowHandle, SearchParameter.Previous));
                    Dispatcher.BeginInvoke((Action)TextHighlightUpdate, System.Windows.Threading.DispatcherPriority.Render);

                    e.Handled = true;

                    return;
                }
            }
            else if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Escape || e.Key == Key.Return || e.Key == Key.Tab ||
                (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.F))
            {
                CancelSearchMode();

                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                }
            }
        }

        private void Grid_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Exact type checks: only input originating at a row, at the view itself, or at an
            // in-place editor while the search panel is hidden is captured. Subclasses of these
            // types do not match.
            if (e.OriginalSource.GetType() == typeof(RowControl) || e.OriginalSource.GetType() == typeof(TableView) ||
                (e.OriginalSource.GetType() == typeof(InplaceBaseEdit) && !_tableView.ActualShowSearchPanel))
            {
                //-----My custom search algoritmus
                if (e.Text == "\b" && SearchingString != null && SearchingString.Length > 0)
                {
                    SearchingString = SearchingString.Remove(SearchingString.Length - 1);
                }
                else if (e.Text != "\b" && e.Text != "\r")                //2 second spacing between keystrokes
                {
                    if (_searchstringChanged.AddSeconds(2) < DateTime.Now)
                    {
                        SearchingString = e.Text;
                    }
                    else
                    {
                        SearchingString += e.Text;
                    }
                }

                // Runs after backspace and Enter too. Marking the event handled keeps the typed
                // character out of the grid.
                FindFirstMatch();

                e.Handled = true;
            }
        }

        private void FindFirstMatch()
        {
            // Saved so that a failed search keeps the previous match state for Ctrl+Up and
            // Ctrl+Down.
            bool currentIsMatchRow = _isMatchRow;

            _isMatchRow = false;
            int matchRowHandle = 0;

            if (IsInSearchMode)
            {
                // Scans from the top in visible order, so the first match wins regardless of which
                // row is focused.
                for (int i = 0; i < _grid.VisibleRowCount; i++)
                {
                    int rowHandle = _grid.GetRowHandleByVisibleIndex(i);
                    object cellValue = _grid.GetCellValue(rowHandle, SearchColumn);

                    //This is my custom searchmode to search from the begining of the string --> StartsWith()
                    if (cellValue != null && cellValue.ToString().StartsWith(SearchingString, true,
                        System.Globalization.CultureInfo.CurrentCulture))
                    {
                        matchRowHandle = rowHandle;

                        _isMatchRow = true;
                        break;
                    }
                }

                if (_isMatchRow)
                {
                    ResetTextHighlight(_previousRowHandle);
                    SetFocusedRowHandle(matchRowHandle);

                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        HighlightSearchString(matchRowHandle);
                    }), System.Windows.Threading.DispatcherPriority.Render);
                }
                else
                {
                    // No row matched, so the last character is dropped. For example, "12" plus 'x'
                    // becomes "12x", which switches to the text column; finding no match reverts
                    // to "12" and the numeric column. A single unmatched character becomes empty,
                    // which ends search mode.
                    this.SearchingString = this.SearchingString.Remove(this.SearchingString.Length - 1);
                    _isMatchRow = currentIsMatchRow;
                }

            }
            else
            {
                // Reached when no column applies, for example after backspace has emptied the
                // string.
                CancelSearchMode();
            }
        }

        /// <summary>
        /// Returns the first match strictly after or before rowHandle in visible order. If there is
        /// none it returns rowHandle itself, and outside search mode it returns 0.
        /// </summary>
        private int FindNextSearchMatch(int rowHandle, SearchParameter parameter)
        {
            int nextRowHandle = 0;

            if (IsInSearchMode)
            {

                bool foundNext = false;
                int visibleIndex = _grid.GetRowVisibleIndexByHandle(rowHandle);

                if (parameter == SearchParameter.Next)
                {
                    for (int i = visibleIndex + 1; i < _grid.VisibleRowCount; i++)
                    {
                        int r = _grid.GetRowHandleByVisibleIndex(i);
                        string value = _grid.GetCellValue(r, SearchColumn)?.ToString();

                        if (value != null && value.StartsWith(SearchingString, true, System.Globalization.CultureInfo.CurrentCulture))
                        {
                            nextRowHandle = r;
                            foundNext = true;
                            break;
                        }
                    }

                    if (!foundNext)
                    {
                        nextRowHandle = rowHandle;
                    }
                }
                else if (parameter == SearchParameter.Previous)
                {
                    for (int i = visibleIndex - 1; i >= 0; i--)
                    {
                        int r = _grid.GetRowHandleByVisibleIndex(i);
                        string value = _grid.GetCellValue(r, SearchColumn)?.ToString();

                        if (value != null && value.StartsWith(SearchingString, true, System.Globalization.CultureInfo.CurrentCulture))
                        {
                            nextRowHandle = r;
                            foundNext = true;
                            break;
                        }
                    }

                    if (!foundNext)
                    {
                        nextRowHandle = rowHandle;
                    }
                }
            }

            return nextRowHandle;
        }

        private void SetFocusedRowHandle(int rowHandle)
        {
            if (_dataRowHeight == 0)
            {
                // Measures row handle 0 if its element is realized, otherwise uses 21.
                _dataRowHeight = _tableView.GetRowElementByRowHandle(0) != null ? _tableView.GetRowElementByRowHandle(0).ActualHeight : 21;
            }

            if (_tableView.FocusedRowHandle != rowHandle)
            {
                // For example, a 200 px presenter with 20 px rows gives 10 visible rows. A target
                // outside that range is scrolled so that it sits about a quarter of the way down:
                // offset visibleIndex - 2.
                int numberOfVisibleRows = (int)(_tableView.ScrollContentPresenter.ActualHeight / _dataRowHeight);
                int visibleIndex = _grid.GetRowVisibleIndexByHandle(rowHandle);

                // The lower bound is inclusive. A target exactly TopRowIndex + numberOfVisibleRows
                // rows down does not scroll.
                if (visibleIndex < _tableView.TopRowIndex || _tableView.TopRowIndex + numberOfVisibleRows < visibleIndex)
                {
                    (((_tableView.ScrollContentPresenter as ScrollContentPresenter).Content) as DataPresenter).ScrollInfoCore.SetVerticalOffsetForce(visibleIndex - (numberOfVisibleRows / 4));
                }

                // Set before the assignment below so the focus-change handler treats the change as
                // this behavior's own.
                _isCustomFocus = true;

                _tableView.FocusedRowHandle = rowHandle;
                _previousRowHandle = _tableView.FocusedRowHandle;

                // Selection is replaced by the current item, except on a TableView whose checkbox
                // selector column is shown and set to retain selection on clicks outside it.
                if (!(_tableView is TableView tableView) || !tableView.ShowCheckBoxSelectorColumn || !tableView.RetainSelectionOnClickOutsideCheckBoxSelector)
                {
                    _tableView.DataControl.SelectedItems.Clear();
                    _tableView.DataControl.SelectedItem = _tableView.DataControl.CurrentItem;
                }
            }
        }

        private void HighlightSearchString(int rowHandle)
        {
            HighlightTextInCell(rowHandle, SearchColumn, SearchingString);
        }

        /// <summary>
        /// Acts only when the cell is realized as a CellEditor whose first visual child is an
        /// IInplaceBaseEdit; otherwise nothing happens. Passing null clears the highlight.
        /// </summary>
        private void HighlightTextInCell(int rowHandle, GridColumn searchColumn, string searchingString)
        {
            if (_tableView.GetCellElementByRowHandleAndColumn(rowHandle, searchColumn) is CellEditor cell)
            {
                if (VisualTreeHelper.GetChild(cell, 0) is IInplaceBaseEdit edit)
                {
                    edit.HighlightedText = searchingString;
                    edit.HighlightedTextCriteria = HighlightedTextCriteria.StartsWith;
                }
            }
        }

        /// <summary>
        /// Clears both flagged columns, since the search column may have switched since the
        /// highlight was set.
        /// </summary>
        private void ResetTextHighlight(int rowHandle)
        {
            if (_nummerColumn != null)
            {
                HighlightTextInCell(rowHandle, _nummerColumn, null);
            }

            if (_bezeichnungColumn != null)
            {
                HighlightTextInCell(rowHandle, _bezeichnungColumn, null);
            }
        }

        /// <summary>
        /// Uses whichever row is focused when the dispatcher runs it, not the row at the time of
        /// the key press.
        /// </summary>
        private void TextHighlightUpdate()
        {
            if (IsInSearchMode)
            {
                if (_tableView.GetCellElementByRowHandleAndColumn(_tableView.FocusedRowHandle, SearchColumn) != null)
                {
                    HighlightSearchString(_tableView.FocusedRowHandle);
                }
            }
        }

        /// <summary>
        /// parses the search string and return the column for accordingly
        /// </summary>
        private GridColumn GetColumnBySearchString(string searchString)
        {
            // Empty or null yields no column, which is what ends search mode.
            if (string.IsNullOrEmpty(searchString))
            {
                return null;
            }

            // "42" and "-5" parse and choose the numeric column, while "4a" does not. Without a
            // numeric column every string goes to the text column, which may itself be null.
            if (_nummerColumn != null && int.TryParse(searchString, out int i))
            {
                return _nummerColumn;
            }
            else
            {
                return _bezeichnungColumn;
            }
        }

        private void CancelSearchMode()
        {
            SearchingString = null;

            ResetTextHighlight(_previousRowHandle);
        }

        private void RefreshSearchColumn()
        {
            SearchColumn = GetColumnBySearchString(SearchingString);
        }

        /// <summary>
        /// Flags set on grid columns. They are read only once, during initialization.
        /// </summary>
        public static bool GetIsTextNavigationSearchColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsTextNavigationSearchColumnProperty);
        }

        public static void SetIsTextNavigationSearchColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTextNavigationSearchColumnProperty, value);
        }

        public static bool GetIsNumericNavigationSearchColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNumericNavigationSearchColumnProperty);
        }

        public static void SetIsNumericNavigationSearchColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNumericNavigationSearchColumnProperty, value);
        }
    }
}
