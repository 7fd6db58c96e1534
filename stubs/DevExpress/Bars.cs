// Stand-in for DevExpress.Xpf.Bars (DevExpress WPF menus and bar items, not served): bar items are
// FrameworkContentElements that keep their content, glyph and command; the stand-in shows no menus,
// so nothing clicks an item. A menu header lists its items through links.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars
{
	public class ItemClickEventArgs : RoutedEventArgs
	{
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public abstract class BarItem : FrameworkContentElement
	{
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(BarItem));

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		public ImageSource Glyph { get; set; }
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(BarItem));

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter { get; set; }
		public bool ShowScreenTip { get; set; } = true;

		public event ItemClickEventHandler ItemClick;
	}

	public class BarButtonItem : BarItem
	{
	}

	public class BarCheckItem : BarItem
	{
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(BarCheckItem), new PropertyMetadata(false));

		public bool? IsChecked
		{
			get { return (bool?)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}
	}

	public class BarItemLink
	{
		internal BarItemLink(BarItem item)
		{
			Item = item;
		}

		public BarItem Item { get; private set; }

		public object Tag
		{
			get { return Item.Tag; }
		}
	}

	public class BarItemLinkCollection : ObservableCollection<BarItemLink>
	{
		public BarItemLink Add(BarItem item)
		{
			var link = new BarItemLink(item);
			Add(link);
			return link;
		}
	}

	public class BarItemMenuHeader : BarItem
	{
		public BarItemMenuHeader()
		{
			ItemLinks = new BarItemLinkCollection();
		}

		public BarItemLinkCollection ItemLinks { get; private set; }

		public IEnumerable<BarItem> Items
		{
			get { return ItemLinks.Select(l => l.Item); }
		}
	}

	/// <summary>Menu customization: removes the item with the given name and its link from the menu.</summary>
	public class RemoveBarItemAndLinkAction
	{
		public string ItemName { get; set; }
	}
}
