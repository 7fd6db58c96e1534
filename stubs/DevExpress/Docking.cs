// Stand-in for DevExpress.Xpf.Docking (DevExpress WPF docking, not served): layout items are WPF
// elements; a layout group selects one of its items by index and raises SelectedItemChanged, the
// manager activates an item through its controller and raises DockItemActivated.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking.Base
{
	public class SelectedItemChangedEventArgs : EventArgs
	{
		public SelectedItemChangedEventArgs(BaseLayoutItem item)
		{
			Item = item;
		}

		public BaseLayoutItem Item { get; private set; }
	}

	public class DockItemActivatedEventArgs : EventArgs
	{
		public DockItemActivatedEventArgs(BaseLayoutItem item)
		{
			Item = item;
		}

		public BaseLayoutItem Item { get; private set; }
	}
}

namespace DevExpress.Xpf.Docking
{
	public abstract class BaseLayoutItem : ContentControl
	{
	}

	public class DocumentPanel : BaseLayoutItem
	{
	}

	public class LayoutGroup : BaseLayoutItem
	{
		private int _selectedTabIndex = -1;

		public LayoutGroup()
		{
			Items = new ObservableCollection<BaseLayoutItem>();
		}

		public ObservableCollection<BaseLayoutItem> Items { get; private set; }

		public BaseLayoutItem SelectedItem
		{
			get { return _selectedTabIndex >= 0 && _selectedTabIndex < Items.Count ? Items[_selectedTabIndex] : null; }
		}

		public int SelectedTabIndex
		{
			get { return _selectedTabIndex; }
			set
			{
				if (_selectedTabIndex == value)
					return;
				_selectedTabIndex = value;
				SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(SelectedItem));
			}
		}

		public event EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;
	}

	public interface IActiveItemOwner
	{
		void Activate(BaseLayoutItem item);
	}

	public class DockController : IActiveItemOwner
	{
		private readonly DockLayoutManager _manager;

		internal DockController(DockLayoutManager manager)
		{
			_manager = manager;
		}

		public void Activate(BaseLayoutItem item)
		{
			_manager.SetActiveItem(item);
		}
	}

	public class DockLayoutManager : Control
	{
		public DockLayoutManager()
		{
			DockController = new DockController(this);
			Items = new ObservableCollection<BaseLayoutItem>();
		}

		public DockController DockController { get; private set; }

		/// <summary>The top-level layout items.</summary>
		public ObservableCollection<BaseLayoutItem> Items { get; private set; }

		public BaseLayoutItem ActiveDockItem { get; private set; }

		public event EventHandler<DockItemActivatedEventArgs> DockItemActivated;

		/// <summary>All layout items, groups included, depth first.</summary>
		public IEnumerable<BaseLayoutItem> GetItems()
		{
			var result = new List<BaseLayoutItem>();
			var pending = new Stack<BaseLayoutItem>(Items.Reverse());
			while (pending.Count > 0)
			{
				var item = pending.Pop();
				result.Add(item);
				if (item is LayoutGroup group)
					foreach (var child in group.Items.Reverse())
						pending.Push(child);
			}
			return result;
		}

		internal void SetActiveItem(BaseLayoutItem item)
		{
			if (ActiveDockItem == item)
				return;
			ActiveDockItem = item;
			foreach (var group in GetItems().OfType<LayoutGroup>())
			{
				int index = group.Items.IndexOf(item);
				if (index >= 0)
					group.SelectedTabIndex = index;
			}
			DockItemActivated?.Invoke(this, new DockItemActivatedEventArgs(item));
		}
	}
}
