// Stand-in for DevExpress.Xpf.Ribbon (DevExpress WPF ribbon, not served), the members the server
// configurator UI uses: the ribbon is a WPF TabControl whose tabs are the pages of its categories,
// a page shows its groups side by side, a group shows one WPF Button per bar item, bound to the
// item's content and command. Merge moves another ribbon's pages into this one, still bound to the
// other ribbon's DataContext.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Ribbon
{
	[ContentProperty("Categories")]
	public class RibbonControl : TabControl
	{
		public RibbonControl()
		{
			Categories = new ObservableCollection<RibbonPageCategoryBase>();
			Categories.CollectionChanged += OnCategoriesChanged;
		}

		public ObservableCollection<RibbonPageCategoryBase> Categories { get; private set; }

		public void Merge(RibbonControl ribbon)
		{
			if (Categories.Count == 0)
				Categories.Add(new RibbonDefaultPageCategory());

			foreach (RibbonPageCategoryBase category in ribbon.Categories)
			{
				foreach (RibbonPage page in category.Pages.ToList())
				{
					category.Pages.Remove(page);
					page.SetBinding(DataContextProperty, new Binding("DataContext") { Source = ribbon });
					Categories[0].Pages.Add(page);
				}
			}
		}

		private void OnCategoriesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (RibbonPageCategoryBase category in e.NewItems)
			{
				category.Ribbon = this;
				foreach (RibbonPage page in category.Pages)
					Items.Add(page);
			}
		}
	}

	[ContentProperty("Pages")]
	public abstract class RibbonPageCategoryBase
	{
		protected RibbonPageCategoryBase()
		{
			Pages = new ObservableCollection<RibbonPage>();
			Pages.CollectionChanged += OnPagesChanged;
		}

		public ObservableCollection<RibbonPage> Pages { get; private set; }

		internal RibbonControl Ribbon { get; set; }

		private void OnPagesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (Ribbon == null)
				return;

			if (e.OldItems != null)
			{
				foreach (RibbonPage page in e.OldItems)
					Ribbon.Items.Remove(page);
			}

			if (e.NewItems != null)
			{
				foreach (RibbonPage page in e.NewItems)
					Ribbon.Items.Add(page);
			}
		}
	}

	public class RibbonDefaultPageCategory : RibbonPageCategoryBase
	{
	}

	/// <summary>A tab whose header is the caption and whose content lists the groups.</summary>
	[ContentProperty("Groups")]
	public class RibbonPage : TabItem
	{
		private readonly StackPanel _groupsPanel = new StackPanel { Orientation = Orientation.Horizontal };

		public RibbonPage()
		{
			Groups = new ObservableCollection<RibbonPageGroup>();
			Groups.CollectionChanged += OnGroupsChanged;
			Content = _groupsPanel;
		}

		public object Caption
		{
			get { return Header; }
			set { Header = value; }
		}

		public ObservableCollection<RibbonPageGroup> Groups { get; private set; }

		private void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (RibbonPageGroup group in e.NewItems)
				_groupsPanel.Children.Add(group);
		}
	}

	/// <summary>
	/// A group box captioned with the caption; its bar items are its logical children, so their
	/// bindings see the group's DataContext, and each is shown as a button.
	/// </summary>
	[ContentProperty("Items")]
	public class RibbonPageGroup : GroupBox
	{
		private readonly StackPanel _itemsPanel = new StackPanel { Orientation = Orientation.Horizontal };

		public RibbonPageGroup()
		{
			Items = new ObservableCollection<BarItem>();
			Items.CollectionChanged += OnItemsChanged;
			Content = _itemsPanel;
		}

		public object Caption
		{
			get { return Header; }
			set { Header = value; }
		}

		public ObservableCollection<BarItem> Items { get; private set; }

		protected override IEnumerator LogicalChildren
		{
			get
			{
				List<object> children = new List<object>();
				IEnumerator baseChildren = base.LogicalChildren;
				while (baseChildren != null && baseChildren.MoveNext())
					children.Add(baseChildren.Current);
				if (Items != null)
					children.AddRange(Items);
				return children.GetEnumerator();
			}
		}

		private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (BarItem item in e.NewItems)
			{
				AddLogicalChild(item);
				Button button = new Button { Margin = new Thickness(2) };
				button.SetBinding(ContentControl.ContentProperty, new Binding("Content") { Source = item });
				button.SetBinding(ButtonBase.CommandProperty, new Binding("Command") { Source = item });
				_itemsPanel.Children.Add(button);
			}
		}
	}
}
