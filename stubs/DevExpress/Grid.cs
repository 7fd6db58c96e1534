// Stand-in for DevExpress.Xpf.Grid (DevExpress WPF data grid, not served): GridControl and
// TreeListControl are WPF Controls over their ItemsSource. The stand-in neither sorts, filters nor
// renders rows nor shows menus, so a row handle, a visible index and a list index are the same
// number, and no row or cell element exists (the element look-ups return null, hit tests hit no
// row).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Data
{
	public enum UnboundColumnType { Bound, Boolean }
	public enum ColumnSortOrder { None, Ascending }
}

namespace DevExpress.Utils
{
	public enum DefaultBoolean { False, Default }
}

namespace DevExpress.XtraGrid
{
	public enum ColumnSortMode { Default, Custom }
}

namespace DevExpress.Xpf.Printing
{
	public interface IPrintableControl
	{
	}
}

namespace DevExpress.Xpf.Grid
{
	using DevExpress.Xpf.Grid.TreeList;
	using DevExpress.Data;
	using DevExpress.Utils;
	using DevExpress.XtraGrid;

	public enum MultiSelectMode { None, Row, Cell, MultipleRow }
	public enum ClipboardCopyMode { Default, ExcludeHeader }
	public enum FixedStyle { None, Left }
	public enum GridMenuType { Column }

	public struct GridColumnWidth
	{
		public GridColumnWidth(double value)
		{
			Value = value;
		}

		public double Value { get; private set; }

		public static implicit operator GridColumnWidth(double value)
		{
			return new GridColumnWidth(value);
		}
	}

	public static class DefaultColumnMenuItemNamesBase
	{
		public const string ColumnChooser = "ItemColumnChooser";
	}

	public static class DefaultColumnMenuItemNames
	{
		public const string GroupColumn = "ItemGroupColumn";
		public const string GroupBox = "ItemGroupBox";
	}

	public abstract class BaseColumn : FrameworkContentElement
	{
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(BaseColumn), new PropertyMetadata(true));
		public static readonly DependencyProperty VisibleIndexProperty = DependencyProperty.Register("VisibleIndex", typeof(int), typeof(BaseColumn), new PropertyMetadata(-1));

		public bool Visible
		{
			get { return (bool)GetValue(VisibleProperty); }
			set { SetValue(VisibleProperty, value); }
		}

		public int VisibleIndex
		{
			get { return (int)GetValue(VisibleIndexProperty); }
			set { SetValue(VisibleIndexProperty, value); }
		}
	}

	public abstract class ColumnBase : BaseColumn
	{
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ColumnBase));

		public string FieldName { get; set; }
		public bool ShowInColumnChooser { get; set; } = true;
		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}
		public object ColumnChooserHeaderCaption { get; set; }
		public DataViewBase View { get; internal set; }
		public DataTemplate HeaderTemplate { get; set; }
		public UnboundColumnType UnboundType { get; set; }
		public BaseEditSettings EditSettings { get; set; }
		public FixedStyle Fixed { get; set; }
		public HorizontalAlignment HorizontalHeaderContentAlignment { get; set; }
		public GridColumnWidth Width { get; set; }
		public DefaultBoolean AllowResizing { get; set; } = DefaultBoolean.Default;
		public DefaultBoolean AllowColumnFiltering { get; set; } = DefaultBoolean.Default;
		public DefaultBoolean AllowSorting { get; set; } = DefaultBoolean.Default;
		public ColumnSortMode SortMode { get; set; }
		public ColumnSortOrder SortOrder { get; set; }
	}

	public abstract class GridColumnBase : ColumnBase
	{
	}

	public class GridColumn : GridColumnBase
	{
	}

	public class TreeListColumn : GridColumnBase
	{
	}

	public class GridColumnHeader : ContentControl
	{
	}

	public class ColumnHeaderPanel : Panel
	{
	}

	public class RowControl : ContentControl
	{
	}

	public class CellEditor : ContentControl
	{
	}

	/// <summary>Columns of a data control; an added column gets the control's view.</summary>
	public abstract class ColumnCollectionBase<T> : ObservableCollection<T> where T : ColumnBase
	{
		private readonly DataControlBase _owner;

		protected ColumnCollectionBase(DataControlBase owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, T item)
		{
			item.View = _owner.ViewCore;
			if (item.VisibleIndex < 0)
				item.VisibleIndex = Count;
			base.InsertItem(index, item);
		}
	}

	public class GridColumnCollection : ColumnCollectionBase<GridColumn>
	{
		public GridColumnCollection(DataControlBase owner) : base(owner) { }
	}

	public class TreeListColumnCollection : ColumnCollectionBase<TreeListColumn>
	{
		public TreeListColumnCollection(DataControlBase owner) : base(owner) { }
	}

	public abstract class DataControlBase : Control
	{
		public const int InvalidRowHandle = int.MinValue;

		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(DataControlBase));
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DataControlBase),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register("CurrentItem", typeof(object), typeof(DataControlBase),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(DataControlBase),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		private DataViewBase _view;

		protected DataControlBase()
		{
			SelectedItems = new ObservableCollection<object>();
		}

		public object ItemsSource
		{
			get { return GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public object CurrentItem
		{
			get { return GetValue(CurrentItemProperty); }
			set { SetValue(CurrentItemProperty, value); }
		}

		public IList SelectedItems
		{
			get { return (IList)GetValue(SelectedItemsProperty); }
			set { SetValue(SelectedItemsProperty, value); }
		}

		public MultiSelectMode SelectionMode { get; set; }
		public ClipboardCopyMode ClipboardCopyMode { get; set; }

		public event RoutedEventHandler FilterChanged;

		internal DataViewBase ViewCore { get { return _view; } }
		internal abstract IEnumerable<ColumnBase> ColumnsCore { get; }

		internal void SetViewCore(DataViewBase view)
		{
			_view = view;
			if (view != null)
				view.DataControl = this;
			foreach (var column in ColumnsCore)
				column.View = view;
		}

		/// <summary>The rows in list order.</summary>
		internal IList Rows
		{
			get
			{
				var rows = new ArrayList();
				if (ItemsSource is IEnumerable items)
					foreach (var item in items)
						rows.Add(item);
				return rows;
			}
		}

		public int VisibleRowCount
		{
			get { return Rows.Count; }
		}

		public object GetRow(int rowHandle)
		{
			var rows = Rows;
			return rowHandle >= 0 && rowHandle < rows.Count ? rows[rowHandle] : null;
		}

		public void CopyToClipboard()
		{
			var selected = SelectedItems.Cast<object>().ToList();
			if (selected.Count == 0 && SelectedItem != null)
				selected.Add(SelectedItem);
			var rows = Rows;
			CopyRows(selected.Select(r => rows.IndexOf(r)).Where(h => h >= 0));
		}

		protected void CopyRows(IEnumerable<int> rowHandles)
		{
			var columns = ColumnsCore.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
			var text = new StringBuilder();
			if (ClipboardCopyMode != ClipboardCopyMode.ExcludeHeader)
				text.AppendLine(string.Join("\t", columns.Select(c => Convert.ToString(c.Header ?? c.FieldName))));
			foreach (int rowHandle in rowHandles)
				text.AppendLine(string.Join("\t", columns.Select(c => Convert.ToString(GetCellValueCore(rowHandle, c)))));
			Clipboard.SetText(text.ToString());
		}

		internal virtual object GetCellValueCore(int rowHandle, ColumnBase column)
		{
			var row = GetRow(rowHandle);
			if (row == null || string.IsNullOrEmpty(column.FieldName))
				return null;
			return row.GetType().GetProperty(column.FieldName)?.GetValue(row);
		}

		protected void RaiseFilterChanged()
		{
			FilterChanged?.Invoke(this, new RoutedEventArgs());
		}
	}

	public abstract class GridDataControlBase : DataControlBase
	{
		private string _filterString;

		public string FilterString
		{
			get { return _filterString; }
			set
			{
				if (_filterString == value)
					return;
				_filterString = value;
				RaiseFilterChanged();
			}
		}

		/// <summary>Drops the criteria on the field from FilterString (criteria joined by " And ").</summary>
		public void ClearColumnFilter(string fieldName)
		{
			if (string.IsNullOrEmpty(FilterString))
				return;
			// This stub splits the text on " And " and drops every part that names [fieldName].
			// DevExpress removes the column's filter from the parsed criteria instead.
			var parts = FilterString.Split(new[] { " And " }, StringSplitOptions.None);
			FilterString = string.Join(" And ", parts.Where(p => !p.Contains("[" + fieldName + "]")));
		}
	}

	public class GridColumnDataEventArgs : EventArgs
	{
		public GridColumnDataEventArgs(GridColumn column, int listSourceRowIndex, bool isGetData, object value)
		{
			Column = column;
			ListSourceRowIndex = listSourceRowIndex;
			IsGetData = isGetData;
			Value = value;
		}

		public GridColumn Column { get; private set; }
		public int ListSourceRowIndex { get; private set; }
		public bool IsGetData { get; private set; }
		public bool IsSetData { get { return !IsGetData; } }
		public object Value { get; set; }
	}

	public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);

	public class CustomColumnSortEventArgs : EventArgs
	{
		public CustomColumnSortEventArgs(object value1, object value2)
		{
			Value1 = value1;
			Value2 = value2;
		}

		public object Value1 { get; private set; }
		public object Value2 { get; private set; }
		public int Result { get; set; }
		public bool Handled { get; set; }
	}

	public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

	public class GridControl : GridDataControlBase
	{
		public GridControl()
		{
			Columns = new GridColumnCollection(this);
		}

		public GridColumnCollection Columns { get; private set; }

		public DataViewBase View
		{
			get { return ViewCore; }
			set { SetViewCore(value); }
		}

		internal override IEnumerable<ColumnBase> ColumnsCore { get { return Columns; } }

		/// <summary>
		/// Neither of these two events is raised by this stub. DevExpress raises CustomColumnSort
		/// when a column with SortMode Custom is sorted, and EndSorting once a sort ends.
		/// </summary>
		public event CustomColumnSortEventHandler CustomColumnSort;
		public event GridColumnDataEventHandler CustomUnboundColumnData;
		public event RoutedEventHandler EndSorting;

		public void CopyRangeToClipboard(int startRowHandle, int endRowHandle)
		{
			CopyRows(Enumerable.Range(startRowHandle, Math.Max(0, endRowHandle - startRowHandle + 1)));
		}

		public object GetCellValue(int rowHandle, string fieldName)
		{
			var column = Columns.FirstOrDefault(c => c.FieldName == fieldName);
			return column != null ? GetCellValueCore(rowHandle, column) : null;
		}

		public object GetCellValue(int rowHandle, GridColumn column)
		{
			return GetCellValueCore(rowHandle, column);
		}

		internal override object GetCellValueCore(int rowHandle, ColumnBase column)
		{
			if (column.UnboundType == UnboundColumnType.Bound)
				return base.GetCellValueCore(rowHandle, column);
			var args = new GridColumnDataEventArgs((GridColumn)column, rowHandle, true, null);
			CustomUnboundColumnData?.Invoke(this, args);
			return args.Value;
		}

		public void SetCellValue(int rowHandle, string fieldName, object value)
		{
			var column = Columns.FirstOrDefault(c => c.FieldName == fieldName);
			if (column != null)
				SetCellValue(rowHandle, column, value);
		}

		public void SetCellValue(int rowHandle, GridColumn column, object value)
		{
			if (column.UnboundType != UnboundColumnType.Bound)
			{
				CustomUnboundColumnData?.Invoke(this, new GridColumnDataEventArgs(column, rowHandle, false, value));
				return;
			}
			var row = GetRow(rowHandle);
			row?.GetType().GetProperty(column.FieldName)?.SetValue(row, value);
		}

		public object GetRowByListIndex(int listSourceRowIndex)
		{
			return GetRow(listSourceRowIndex);
		}

		public int GetRowHandleByListIndex(int listIndex)
		{
			return listIndex >= 0 && listIndex < VisibleRowCount ? listIndex : InvalidRowHandle;
		}

		public int GetRowHandleByVisibleIndex(int visibleIndex)
		{
			return visibleIndex >= 0 && visibleIndex < VisibleRowCount ? visibleIndex : InvalidRowHandle;
		}

		public int GetRowVisibleIndexByHandle(int rowHandle)
		{
			return rowHandle >= 0 && rowHandle < VisibleRowCount ? rowHandle : -1;
		}

		public int[] GetSelectedRowHandles()
		{
			var rows = Rows;
			return SelectedItems.Cast<object>().Select(r => rows.IndexOf(r)).Where(h => h >= 0).ToArray();
		}

		/// <summary>The stand-in draws no rows, so there is nothing to redraw.</summary>
		public void RefreshRow(int rowHandle)
		{
		}

		public void SelectItem(int rowHandle)
		{
			var row = GetRow(rowHandle);
			if (row != null && !SelectedItems.Contains(row))
				SelectedItems.Add(row);
		}
	}

	public class TreeListControl : GridDataControlBase
	{
		public TreeListControl()
		{
			Columns = new TreeListColumnCollection(this);
		}

		public TreeListColumnCollection Columns { get; private set; }

		public TreeListView View
		{
			get { return (TreeListView)ViewCore; }
			set { SetViewCore(value); }
		}

		internal override IEnumerable<ColumnBase> ColumnsCore { get { return Columns; } }
	}

	public class FocusedRowHandleChangedEventArgs : RoutedEventArgs
	{
	}

	public delegate void FocusedRowHandleChangedEventHandler(object sender, FocusedRowHandleChangedEventArgs e);

	public class GridMenuEventArgs : RoutedEventArgs
	{
		public GridMenuEventArgs(GridMenuType menuType)
		{
			MenuType = menuType;
			Customizations = new List<object>();
		}

		public GridMenuType MenuType { get; private set; }
		public IList<object> Customizations { get; private set; }
	}

	public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

	public class GridViewHitInfoBase
	{
		protected internal GridViewHitInfoBase(ColumnBase column, int rowHandle)
		{
			Column = column;
			RowHandle = rowHandle;
		}

		public ColumnBase Column { get; private set; }
		public int RowHandle { get; private set; }
		public bool InRow { get { return RowHandle != DataControlBase.InvalidRowHandle; } }
	}

	public class TableViewHitInfo : GridViewHitInfoBase
	{
		internal TableViewHitInfo(ColumnBase column, int rowHandle) : base(column, rowHandle) { }
	}

	public abstract class DataViewBase : Control, DevExpress.Xpf.Printing.IPrintableControl
	{
		private int _focusedRowHandle;

		protected DataViewBase()
		{
			ColumnMenuCustomizations = new ObservableCollection<object>();
			RowCellMenuCustomizations = new ObservableCollection<object>();
		}

		public DataControlBase DataControl { get; internal set; }

		public int FocusedRowHandle
		{
			get { return _focusedRowHandle; }
			set
			{
				if (_focusedRowHandle == value)
					return;
				_focusedRowHandle = value;
				if (DataControl != null)
					DataControl.CurrentItem = DataControl.GetRow(value);
				FocusedRowHandleChanged?.Invoke(this, new FocusedRowHandleChangedEventArgs());
			}
		}

		public event FocusedRowHandleChangedEventHandler FocusedRowHandleChanged;
		public event GridMenuEventHandler ShowGridMenu;

		public ObservableCollection<object> ColumnMenuCustomizations { get; private set; }
		public ObservableCollection<object> RowCellMenuCustomizations { get; private set; }

		/// <summary>
		/// Always false in this stub, which has no search panel. DevExpress reports whether the
		/// view currently shows one.
		/// </summary>
		public bool ActualShowSearchPanel { get; }
		public SearchControl SearchControl { get; set; }
		public FrameworkElement ScrollContentPresenter { get; set; }
		public int TopRowIndex { get; set; }

		public FrameworkElement GetCellElementByRowHandleAndColumn(int rowHandle, ColumnBase column)
		{
			return null;
		}

		public FrameworkElement GetRowElementByRowHandle(int rowHandle)
		{
			return null;
		}

		public bool IsRowSelected(int rowHandle)
		{
			var row = DataControl?.GetRow(rowHandle);
			return row != null && DataControl.SelectedItems.Contains(row);
		}

		public void MoveFocusedRow(int rowHandle)
		{
			FocusedRowHandle = rowHandle;
		}

		protected ColumnBase FindColumn(DependencyObject element)
		{
			var current = element;
			while (current != null)
			{
				if (current is GridColumnHeader header && header.DataContext is ColumnBase column)
					return column;
				current = System.Windows.Media.VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current);
			}
			return null;
		}
	}

	public abstract class GridDataViewBase : DataViewBase
	{
	}

	public abstract class GridViewBase : GridDataViewBase
	{
		public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register("VisibleColumns", typeof(IList), typeof(GridViewBase));

		public bool AllowGrouping { get; set; } = true;

		public GridControl Grid
		{
			get { return DataControl as GridControl; }
		}
	}

	public class TableView : GridViewBase
	{
		public bool ShowCheckBoxSelectorColumn { get; set; }
		public bool RetainSelectionOnClickOutsideCheckBoxSelector { get; set; }

		/// <summary>The stand-in draws no rows: a hit finds at most a column header, never a row.</summary>
		public TableViewHitInfo CalcHitInfo(DependencyObject d)
		{
			return new TableViewHitInfo(FindColumn(d), DataControlBase.InvalidRowHandle);
		}
	}

	public class TreeListNode
	{
		private bool? _isChecked = false;

		internal TreeListNode(TreeListView view, object content, int rowHandle)
		{
			View = view;
			Content = content;
			RowHandle = rowHandle;
		}

		internal TreeListView View { get; private set; }
		public object Content { get; private set; }
		public int RowHandle { get; private set; }
		public bool HasChildren { get { return false; } }

		public bool? IsChecked
		{
			get { return _isChecked; }
			set
			{
				if (_isChecked == value)
					return;
				_isChecked = value;
				View.RaiseNodeCheckStateChanged(this);
			}
		}
	}

	public class TreeListNodeEventArgs : RoutedEventArgs
	{
		public TreeListNodeEventArgs(TreeListNode node)
		{
			Node = node;
		}

		public TreeListNode Node { get; private set; }
		public object Row { get { return Node.Content; } }
	}

	public delegate void TreeListNodeEventHandler(object sender, TreeListNodeEventArgs e);

	/// <summary>Tree list view; the stand-in's nodes are the rows of ItemsSource, one level deep.</summary>
	public class TreeListView : GridDataViewBase
	{
		public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register("VisibleColumns", typeof(IList), typeof(TreeListView));

		private readonly Dictionary<object, TreeListNode> _nodes = new Dictionary<object, TreeListNode>();

		public bool ShowCheckboxes { get; set; }
		public bool AllowRecursiveNodeChecking { get; set; }

		public event TreeListNodeEventHandler NodeCheckStateChanged;

		public TreeListViewHitInfo CalcHitInfo(DependencyObject d)
		{
			return new TreeListViewHitInfo(FindColumn(d), DataControlBase.InvalidRowHandle);
		}

		public TreeListNode GetNodeByContent(object content)
		{
			if (content == null || DataControl == null)
				return null;
			int rowHandle = DataControl.Rows.IndexOf(content);
			if (rowHandle < 0)
				return null;
			if (!_nodes.TryGetValue(content, out var node))
				_nodes[content] = node = new TreeListNode(this, content, rowHandle);
			return node;
		}

		public void UncheckAllNodes()
		{
			// This reaches only nodes already made by GetNodeByContent. DevExpress unchecks every
			// node of the view.
			foreach (var node in _nodes.Values.ToList())
				node.IsChecked = false;
		}

		internal void RaiseNodeCheckStateChanged(TreeListNode node)
		{
			NodeCheckStateChanged?.Invoke(this, new TreeListNodeEventArgs(node));
		}
	}

	public class ScrollInfoBase
	{
		public double Offset { get; internal set; }
	}

	public class ScrollInfoCore
	{
		public ScrollInfoCore()
		{
			VerticalScrollInfo = new ScrollInfoBase();
		}

		public ScrollInfoBase VerticalScrollInfo { get; private set; }

		public void SetVerticalOffsetForce(double value)
		{
			VerticalScrollInfo.Offset = value;
		}
	}

	public class DataPresenter : ContentControl
	{
		public DataPresenter()
		{
			ScrollInfoCore = new ScrollInfoCore();
		}

		public ScrollInfoCore ScrollInfoCore { get; private set; }
	}
}

namespace DevExpress.Xpf.Grid.TreeList
{
	public class TreeListViewHitInfo : GridViewHitInfoBase
	{
		internal TreeListViewHitInfo(ColumnBase column, int rowHandle) : base(column, rowHandle) { }
	}
}
