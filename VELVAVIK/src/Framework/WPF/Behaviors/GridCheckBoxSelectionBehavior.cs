/*
 * Keeps an external list, the CheckedItemsSource attached property, in step with row check boxes
 * on a DevExpress GridControl. It works in one of two modes: through an added
 * UnboundSelectorColumn, or through a TreeListView's own node check boxes. In the row-to-list
 * direction, check changes arrive through CustomUnboundColumnData or NodeCheckStateChanged and add
 * or remove the row object. In the list-to-row direction, a weakly attached collection handler per
 * grid pushes list changes into cells or nodes. While it does so, a shared static map marks the
 * view so the row-to-list path ignores those changes. Space-key and mouse handlers extend a single
 * toggle to the selected rows, narrowed by RowFilter when one is set.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

namespace VELVAVIK.Framework.WPF.Behaviors
{
	public partial class GridCheckBoxSelectionBehavior : System.Windows.Interactivity.Behavior<UIElement>
	{
		/// <summary>
		/// Holds the collection handler created for each grid so that exact delegate can be
		/// detached when CheckedItemsSource is replaced; the weak table does not keep grids alive.
		/// </summary>
		private static ConditionalWeakTable<GridControl, EventHandler<NotifyCollectionChangedEventArgs>> _checkedItemsSourceCollectionChangedHandlerMap = new ConditionalWeakTable<GridControl, EventHandler<NotifyCollectionChangedEventArgs>>();

		/// <summary>
		/// Views currently being updated from list changes. While a view's entry is true, cell
		/// set-data and node check-state callbacks do not write back to the list.
		/// </summary>
		private static ConcurrentDictionary<DataViewBase, bool> _preventNodeCheckStateChangedEventMap = new ConcurrentDictionary<DataViewBase, bool>();

		private GridControl _grid;

		private DataViewBase _dataView;

		private bool _isInitialized;

		/// <summary>
		/// Set while code changes checks in bulk (the space key, or propagation to the selection),
		/// so the node-check handler only updates the list and does not propagate again.
		/// </summary>
		private bool _treeListViewNodeChangingNotTriggeredByMouse;

		/// <summary>
		/// The row pressed on mouse-down in the selector column. Its planned check values are
		/// applied on mouse-up only if the button is released over the same row.
		/// </summary>
		private int? _unboundSelectorColumnSelectionChangeRowHandle;

		private IDictionary<int, bool> _unboundSelectorColumnSelectionChangeActions;

		/// <summary>
		/// A predicate over rows; when set, selected rows it rejects are left out of keyboard and
		/// mouse toggles.
		/// </summary>
		public static readonly DependencyProperty RowFilterProperty = DependencyProperty.RegisterAttached("RowFilter", typeof(Func<object, bool>), typeof(GridCheckBoxSelectionBehavior));

		public static readonly DependencyProperty EnableUnboundSelectorColumnProperty = DependencyProperty.RegisterAttached("EnableUnboundSelectorColumn", typeof(bool), typeof(GridCheckBoxSelectionBehavior));

		public static readonly DependencyProperty CheckedItemsSourceProperty = DependencyProperty.RegisterAttached("CheckedItemsSource", typeof(IList), typeof(GridCheckBoxSelectionBehavior), new PropertyMetadata(null, OnCheckedItemsSourceChanged));

		/// <summary>
		/// Defaults to true. When true and the grid filter changes, items whose rows are no longer
		/// visible are dropped from the checked list.
		/// </summary>
		public static readonly DependencyProperty ResetCheckedItemsOnFilterChangedProperty = DependencyProperty.RegisterAttached("ResetCheckedItemsOnFilterChanged", typeof(bool), typeof(GridCheckBoxSelectionBehavior), new PropertyMetadata(true));

		/// <summary>
		/// Read only once, in OnAttached, so it has to be set before the behavior attaches.
		/// </summary>
		public static readonly DependencyProperty IsActiveProperty = DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(GridCheckBoxSelectionBehavior), new PropertyMetadata(true));

		protected override void OnAttached()
		{
			base.OnAttached();
			_grid = (base.AssociatedObject as GridControl);
			if (GetIsActive(_grid))
			{
				// Initialization runs now and again on Initialized, because the view may not exist
				// yet at attach time; _isInitialized stops a second setup.
				_grid.Initialized += Grid_Initialized;
				_grid.FilterChanged += Grid_FilterChanged;
				InitializeBehavior();
			}
		}

		private void Grid_Initialized(object sender, EventArgs e)
		{
			InitializeBehavior();
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
		}

		private void InitializeBehavior()
		{
			_dataView = _grid.View;
			if (!_isInitialized && _dataView != null)
			{
				bool enableUnboundSelectorColumn = GetEnableUnboundSelectorColumn(_grid);
				// Returning here leaves _isInitialized false, so a later call can still set up
				// once the view qualifies. The unbound column takes precedence over tree-list
				// check boxes.
				if (!enableUnboundSelectorColumn && (!(_dataView is TreeListView treeListView) || !treeListView.ShowCheckboxes))
				{
					return;
				}
				_isInitialized = true;
				if (enableUnboundSelectorColumn)
				{
					((GridControl)_dataView.DataControl).Columns.Add(new UnboundSelectorColumn());
					// Preview events let these handlers act before the grid's own key and mouse
					// handling.
					_dataView.PreviewKeyDown += UnboundSelectorColumn_DataView_PreviewKeyDown;
					_dataView.PreviewMouseLeftButtonDown += UnboundSelectorColumn_DataView_PreviewMouseLeftButtonDown;
					_dataView.PreviewMouseLeftButtonUp += UnboundSelectorColumn_DataView_PreviewMouseLeftButtonUp;
					_grid.CustomUnboundColumnData += UnboundSelectorColumn_SelectorColumnData;
				}
				else
				{
					_dataView.PreviewKeyDown += TreeListView_PreviewKeyDown;
					((TreeListView)_dataView).NodeCheckStateChanged += TreeListView_NodeCheckStateChanged;
				}
			}
		}

		private void TreeListView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space)
			{
				Func<object, bool> rowFilter = GetRowFilter(_dataView);
				TreeListView tlv = sender as TreeListView;
				if (tlv.CalcHitInfo((DependencyObject)e.OriginalSource).InRow && _grid.SelectedItems.Cast<object>().Any())
				{
					// The flag stays set until the queued dispatcher callback runs. This covers
					// the NodeCheckStateChanged events raised synchronously by the loop below.
					_treeListViewNodeChangingNotTriggeredByMouse = true;
					base.Dispatcher.BeginInvoke((Action)delegate
					{
						_treeListViewNodeChangingNotTriggeredByMouse = false;
					});
					List<TreeListNode> list = _grid.SelectedItems.Cast<object>().Select((object n) => tlv.GetNodeByContent(n)).ToList();
					if (rowFilter != null)
					{
						list = list.Where((TreeListNode n) => rowFilter(n)).ToList();
					}
					// Example: with three selected nodes, one unchecked, all become checked; if
					// all are checked, all become unchecked. Nodes in the mixed (null) state do
					// not count as unchecked.
					bool check = list.Any((TreeListNode n) => n.IsChecked == false);
					foreach (TreeListNode item in list)
					{
						item.IsChecked = check;
					}
					// Marking the key handled keeps the grid from applying its own space-key
					// action after the toggle.
					e.Handled = true;
				}
			}
		}

		private void UnboundSelectorColumn_DataView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space)
			{
				GridViewHitInfoBase hitInfo = (GridViewHitInfoBase)(_dataView as TableView)?.CalcHitInfo((DependencyObject)e.OriginalSource) ?? (_dataView as TreeListView)?.CalcHitInfo((DependencyObject)e.OriginalSource);
				if (!hitInfo.InRow || !_grid.GetSelectedRowHandles().Any())
				{
					return;
				}
				// Maps each selected row handle to its current cell value, which comes from list
				// membership through the get-data path.
				IDictionary<int, bool> selectedRowHandlesAndChecked = _grid.GetSelectedRowHandles().ToDictionary((int h) => h, (int h) => (bool)_grid.GetCellValue(h, UnboundSelectorColumn.CheckedColumnFieldName));
				Func<object, bool> rowFilter = GetRowFilter(_dataView);
				if (rowFilter != null)
				{
					selectedRowHandlesAndChecked = (from m in selectedRowHandlesAndChecked
					where rowFilter(_grid.GetRow(m.Key))
					select m).ToDictionary((KeyValuePair<int, bool> m) => m.Key, (KeyValuePair<int, bool> m) => m.Value);
				}
				// Same rule as the tree-list case: if any row is unchecked, check them all;
				// otherwise uncheck them all.
				bool check = selectedRowHandlesAndChecked.Values.Any((bool v) => !v);
				foreach (int rowHandle in selectedRowHandlesAndChecked.Keys)
				{
					SetRowChecked(_grid, rowHandle, check);
				}
				e.Handled = true;
			}
		}

		private void UnboundSelectorColumn_DataView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			GridViewHitInfoBase gridViewHitInfoBase = (GridViewHitInfoBase)(_dataView as TableView)?.CalcHitInfo((DependencyObject)e.OriginalSource) ?? (_dataView as TreeListView)?.CalcHitInfo((DependencyObject)e.OriginalSource);
			// Acts only on plain clicks on a data row (handle of 0 or more) in the selector
			// column. Shift and Ctrl clicks are left to the grid's selection handling.
			if (!((gridViewHitInfoBase.Column is UnboundSelectorColumn) && gridViewHitInfoBase.RowHandle >= 0) || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				return;
			}
			// The clicked row's current value; every planned change sets its inverse.
			bool check = (bool)_grid.GetCellValue(gridViewHitInfoBase.RowHandle, UnboundSelectorColumn.CheckedColumnFieldName);
			IDictionary<int, bool> selectedRowHandlesAndChecked = _grid.GetSelectedRowHandles().ToDictionary((int h) => h, (int h) => (bool)_grid.GetCellValue(h, UnboundSelectorColumn.CheckedColumnFieldName));
			Func<object, bool> rowFilter = GetRowFilter(_dataView);
			if (rowFilter != null)
			{
				selectedRowHandlesAndChecked = (from m in selectedRowHandlesAndChecked
				where rowFilter(_grid.GetRow(m.Key))
				select m).ToDictionary((KeyValuePair<int, bool> m) => m.Key, (KeyValuePair<int, bool> m) => m.Value);
			}
			_unboundSelectorColumnSelectionChangeRowHandle = gridViewHitInfoBase.RowHandle;
			_unboundSelectorColumnSelectionChangeActions = new Dictionary<int, bool>();
			bool isClickedRowSelected = selectedRowHandlesAndChecked.Keys.Contains(gridViewHitInfoBase.RowHandle);
			// Example: rows 2, 3 and 5 are selected and checked row 3 is clicked, so all three are
			// planned unchecked. Clicking unselected row 7 plans only row 7. Selection count and
			// membership are taken after RowFilter.
			if (selectedRowHandlesAndChecked.Count > 1 && isClickedRowSelected)
			{
				foreach (int key in selectedRowHandlesAndChecked.Keys)
				{
					_unboundSelectorColumnSelectionChangeActions[key] = !check;
				}
			}
			else
			{
				_unboundSelectorColumnSelectionChangeActions[gridViewHitInfoBase.RowHandle] = !check;
			}
		}

		private void UnboundSelectorColumn_DataView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// The plan is read and cleared first, so a press and release on different rows never
			// leaves a stale plan for a later click.
			int? unboundSelectorColumnSelectionChangeRowHandle = _unboundSelectorColumnSelectionChangeRowHandle;
			IDictionary<int, bool> selectionChangeActions = _unboundSelectorColumnSelectionChangeActions;
			_unboundSelectorColumnSelectionChangeRowHandle = null;
			_unboundSelectorColumnSelectionChangeActions = null;
			GridViewHitInfoBase gridViewHitInfoBase = (GridViewHitInfoBase)(_dataView as TableView)?.CalcHitInfo((DependencyObject)e.OriginalSource) ?? (_dataView as TreeListView)?.CalcHitInfo((DependencyObject)e.OriginalSource);
			// Releasing outside the selector column, or over a different row, cancels the plan.
			if (!(gridViewHitInfoBase.Column is UnboundSelectorColumn) || gridViewHitInfoBase.RowHandle != unboundSelectorColumnSelectionChangeRowHandle || gridViewHitInfoBase.RowHandle < 0)
			{
				return;
			}
			if (selectionChangeActions != null)
			{
				foreach (KeyValuePair<int, bool> kvp in selectionChangeActions)
				{
					SetRowChecked(_grid, kvp.Key, kvp.Value);
					// Changed rows are also selected, so the clicked row ends up in the selection.
					// SelectItem is given the row handle here.
					if (!_dataView.IsRowSelected(kvp.Key))
					{
						_grid.SelectItem(kvp.Key);
					}
				}
			}
		}

		private void Grid_FilterChanged(object sender, RoutedEventArgs e)
		{
			if (!GetEnableUnboundSelectorColumn(_grid) || !GetResetCheckedItemsOnFilterChanged(_grid))
			{
				return;
			}
			// ItemsSource must be an IList here. After pruning, the first UnboundSelectorColumn in
			// Columns recomputes its header from the remaining list.
			IList checkedItemsSource = GetCheckedItemsSource(_grid);
			IList itemsSource = (IList)_grid.ItemsSource;
			int index = 0;
			// The index only advances when the item is kept; Remove shifts the rest down, so index
			// already points at the next item.
			while (index < checkedItemsSource.Count)
			{
				object item = checkedItemsSource[index];
				int listIndex = itemsSource.IndexOf(item);
				// InvalidRowHandle means "no visible row": the item is filtered out (or not in
				// ItemsSource) and its tick is removed.
				if (_grid.GetRowHandleByListIndex(listIndex) != DataControlBase.InvalidRowHandle)
				{
					index++;
					continue;
				}
				checkedItemsSource.Remove(item);
			}
			(from c in _grid.Columns
			where c is UnboundSelectorColumn
			select c).Cast<UnboundSelectorColumn>().First().OnRowCheckStateChanged(checkedItemsSource);
		}

		/// <summary>
		/// RowFilter is read from the view, while the other attached properties live on the grid.
		/// </summary>
		public static Func<object, bool> GetRowFilter(DataViewBase obj)
		{
			return (Func<object, bool>)obj.GetValue(RowFilterProperty);
		}

		public static void SetRowFilter(DataViewBase obj, Func<object, bool> value)
		{
			obj.SetValue(RowFilterProperty, value);
		}

		public static bool GetEnableUnboundSelectorColumn(GridControl obj)
		{
			return (bool)obj.GetValue(EnableUnboundSelectorColumnProperty);
		}

		public static void SetEnableUnboundSelectorColumn(GridControl obj, bool value)
		{
			obj.SetValue(EnableUnboundSelectorColumnProperty, value);
		}

		public static IList GetCheckedItemsSource(DataControlBase obj)
		{
			return (IList)obj.GetValue(CheckedItemsSourceProperty);
		}

		public static void SetCheckedItemsSource(DataControlBase obj, IList value)
		{
			obj.SetValue(CheckedItemsSourceProperty, value);
		}

		public static bool GetResetCheckedItemsOnFilterChanged(DataControlBase obj)
		{
			return (bool)obj.GetValue(ResetCheckedItemsOnFilterChangedProperty);
		}

		public static void SetResetCheckedItemsOnFilterChanged(DataControlBase obj, bool value)
		{
			obj.SetValue(ResetCheckedItemsOnFilterChangedProperty, value);
		}

		public static bool GetIsActive(DataControlBase obj)
		{
			return (bool)obj.GetValue(IsActiveProperty);
		}

		public static void SetIsActive(DataControlBase obj, bool value)
		{
			obj.SetValue(IsActiveProperty, value);
		}

		private static void OnCheckedItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			GridControl gridControl = (GridControl)d;
			// The closure captures the grid, so the static collection handler knows which grid to
			// update.
			EventHandler<NotifyCollectionChangedEventArgs> handler = delegate(object s, NotifyCollectionChangedEventArgs e2)
			{
				CheckedItemsSource_CollectionChanged(gridControl, (INotifyCollectionChanged)s, e2);
			};
			// When a previous list existed, tree-list mode unchecks all nodes before the new list
			// is applied.
			if (e.OldValue != null)
			{
				if (!GetEnableUnboundSelectorColumn(gridControl))
				{
					((TreeListView)gridControl.View).UncheckAllNodes();
				}
				if (e.OldValue is INotifyCollectionChanged)
				{
					// Detaching needs the stored delegate, because a newly created closure would
					// not match the registered one.
					if (_checkedItemsSourceCollectionChangedHandlerMap.TryGetValue(gridControl, out EventHandler<NotifyCollectionChangedEventArgs> oldHandler))
					{
						CollectionChangedEventManager.RemoveHandler((INotifyCollectionChanged)e.OldValue, oldHandler);
					}
					_checkedItemsSourceCollectionChangedHandlerMap.Remove(gridControl);
				}
			}
			if (e.NewValue == null)
			{
				return;
			}
			// Unbound mode needs no initial push, because its cells read list membership through
			// the get-data path.
			if (gridControl.View is TreeListView && !GetEnableUnboundSelectorColumn(gridControl))
			{
				// A copy is iterated because setting IsChecked raises NodeCheckStateChanged, whose
				// handler can add items to this same list.
				foreach (object item in new List<object>(((IEnumerable)e.NewValue).Cast<object>()))
				{
					TreeListNode node = ((TreeListView)gridControl.View).GetNodeByContent(item);
					if (node != null)
					{
						node.IsChecked = true;
					}
				}
			}
			if (e.NewValue is INotifyCollectionChanged)
			{
				// CollectionChangedEventManager attaches weakly, so the list does not keep the
				// grid alive.
				CollectionChangedEventManager.AddHandler((INotifyCollectionChanged)e.NewValue, handler);
				_checkedItemsSourceCollectionChangedHandlerMap.Add(gridControl, handler);
			}
		}

		private static void CheckedItemsSource_CollectionChanged(GridControl gridControl, INotifyCollectionChanged checkedItemsSource, NotifyCollectionChangedEventArgs e)
		{
			// Without an ItemsSource there are no rows to map items onto.
			if (gridControl.ItemsSource == null)
			{
				return;
			}
			if (!(gridControl.ItemsSource is IList))
			{
				throw new NotSupportedException("Die Datenquelle vom GridControl muss vom Typ IList sein, wenn das GridCheckBoxSelectionBehavior genutzt werden soll!");
			}
			IList itemsSource = (IList)gridControl.ItemsSource;
			// Suppresses the write-back from the check-state callbacks until the end of this
			// method; the entry is removed again even when an exception is thrown below.
			_preventNodeCheckStateChangedEventMap[gridControl.View] = true;
			try
			{
				if (GetEnableUnboundSelectorColumn(gridControl))
				{
					if (e.Action == NotifyCollectionChangedAction.Add)
					{
						for (int j = 0; j < e.NewItems.Count; j++)
						{
							// Each item's index in ItemsSource is turned into a row handle before
							// its cell is set.
							SetRowChecked(gridControl, gridControl.GetRowHandleByListIndex(itemsSource.IndexOf(e.NewItems[j])), check: true);
						}
					}
					else if (e.Action == NotifyCollectionChangedAction.Remove)
					{
						for (int k = 0; k < e.OldItems.Count; k++)
						{
							SetRowChecked(gridControl, gridControl.GetRowHandleByListIndex(itemsSource.IndexOf(e.OldItems[k])), check: false);
						}
					}
					else if (e.Action == NotifyCollectionChangedAction.Reset)
					{
						for (int l = 0; l < itemsSource.Count; l++)
						{
							// A Reset re-derives every row from list membership; the row is looked up
							// by the list index the item comes from.
							SetRowChecked(gridControl, gridControl.GetRowHandleByListIndex(l), ((IList)checkedItemsSource).Contains(itemsSource[l]));
						}
					}
					else if (e.Action == NotifyCollectionChangedAction.Replace)
					{
						// Replace throws; Move matches no branch and changes nothing.
						throw new NotSupportedException("Eine Ersetzung eines Elements wird nicht unterstützt.");
					}
				}
				else
				{
					TreeListView treeListView = (TreeListView)gridControl.View;
					if (e.Action == NotifyCollectionChangedAction.Add)
					{
						for (int m = 0; m < e.NewItems.Count; m++)
						{
							// Items that have no node in the tree are skipped.
							TreeListNode nodeByContent = treeListView.GetNodeByContent(e.NewItems[m]);
							if (nodeByContent != null)
							{
								nodeByContent.IsChecked = true;
							}
						}
					}
					else if (e.Action == NotifyCollectionChangedAction.Remove)
					{
						for (int n = 0; n < e.OldItems.Count; n++)
						{
							TreeListNode nodeByContent = treeListView.GetNodeByContent(e.OldItems[n]);
							if (nodeByContent != null)
							{
								nodeByContent.IsChecked = false;
							}
						}
					}
					else if (e.Action == NotifyCollectionChangedAction.Reset)
					{
						for (int i = 0; i < itemsSource.Count; i++)
						{
							TreeListNode nodeByContent = treeListView.GetNodeByContent(itemsSource[i]);
							if (nodeByContent != null)
							{
								nodeByContent.IsChecked = ((IList)checkedItemsSource).Contains(itemsSource[i]);
							}
						}
					}
					else if (e.Action == NotifyCollectionChangedAction.Replace)
					{
						throw new NotSupportedException("Eine Ersetzung eines Elements wird nicht unterstützt.");
					}
				}
			}
			finally
			{
				_preventNodeCheckStateChangedEventMap.TryRemove(gridControl.View, out _);
			}
		}

		private void TreeListView_NodeCheckStateChanged(object sender, TreeListNodeEventArgs e)
		{
			TreeListView treeListView = (TreeListView)_dataView;
			// Ignores check changes that come from list updates, since the list already holds
			// them.
			if (_preventNodeCheckStateChangedEventMap.TryGetValue(treeListView, out bool value) && value)
			{
				return;
			}
			IList checkedItemsSource = GetCheckedItemsSource(_grid);
			if (checkedItemsSource == null)
			{
				return;
			}
			// With recursive checking on, nodes that have children are not added themselves. A
			// mixed (null) state neither adds nor removes.
			if (e.Node.IsChecked == true && (!treeListView.AllowRecursiveNodeChecking || !e.Node.HasChildren))
			{
				if (!checkedItemsSource.Contains(e.Row))
				{
					checkedItemsSource.Add(e.Row);
				}
			}
			else if (e.Node.IsChecked == false)
			{
				checkedItemsSource.Remove(e.Row);
			}
			// During bulk changes only the list is updated; the selection is left as it is.
			if (_treeListViewNodeChangingNotTriggeredByMouse)
			{
				return;
			}
			// Checking an unselected node moves the selection and focus to that node, without
			// propagating.
			if (!treeListView.IsRowSelected(e.Node.RowHandle))
			{
				_grid.SelectedItems.Clear();
				_grid.SelectedItems.Add(e.Row);
				treeListView.FocusedRowHandle = e.Node.RowHandle;
				return;
			}
			// The changed node is part of the selection, so its new state goes to every selected
			// node that passes the filter. The flag keeps the resulting events from recursing.
			List<TreeListNode> list = _grid.SelectedItems.Cast<object>().Select((object n) => treeListView.GetNodeByContent(n)).ToList();
			Func<object, bool> rowFilter = GetRowFilter(_dataView);
			if (rowFilter != null)
			{
				list = list.Where((TreeListNode n) => rowFilter(n)).ToList();
			}
			_treeListViewNodeChangingNotTriggeredByMouse = true;
			foreach (TreeListNode item in list)
			{
				item.IsChecked = e.Node.IsChecked;
			}
			_treeListViewNodeChangingNotTriggeredByMouse = false;
		}

		private void UnboundSelectorColumn_SelectorColumnData(object sender, GridColumnDataEventArgs e)
		{
			// Set requests that carry a null value are ignored.
			if (!(e.Column is UnboundSelectorColumn selectorColumn) || (e.IsSetData && e.Value == null))
			{
				return;
			}
			IList checkedItemsSource = GetCheckedItemsSource(_grid);
			// The list holds row objects, so the list-source index is turned into the row object.
			object rowByListIndex = _grid.GetRowByListIndex(e.ListSourceRowIndex);
			if (e.IsSetData)
			{
				if (_preventNodeCheckStateChangedEventMap.TryGetValue(_dataView, out bool value) && value)
				{
					return;
				}
				if ((bool)e.Value)
				{
					// The Contains check keeps duplicates out of the list.
					if (!checkedItemsSource.Contains(rowByListIndex))
					{
						checkedItemsSource.Add(rowByListIndex);
						selectorColumn.OnRowCheckStateChanged(checkedItemsSource);
					}
				}
				else
				{
					checkedItemsSource.Remove(rowByListIndex);
					selectorColumn.OnRowCheckStateChanged(checkedItemsSource);
				}
			}
			else if (e.IsGetData)
			{
				// A cell's value is list membership. The header is recomputed on every read, so it
				// follows the list whenever rows are drawn.
				e.Value = checkedItemsSource.Contains(rowByListIndex);
				selectorColumn.OnRowCheckStateChanged(checkedItemsSource);
			}
		}

		private static void SetRowChecked(GridControl grid, int rowHandle, bool check)
		{
			grid.SetCellValue(rowHandle, UnboundSelectorColumn.CheckedColumnFieldName, check);
			// RefreshRow makes the row re-read its cell through the get-data path and redraw.
			grid.RefreshRow(rowHandle);
		}
	}
}
