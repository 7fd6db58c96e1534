/*
 * Adds a check-box column whose cells hold an unbound Boolean and whose header shows a check box
 * bound to the column's nullable IsChecked. Setting IsChecked writes the same value into every
 * visible row's cell. OnRowCheckStateChanged goes the other way: it derives the header state from
 * the checked-items list, with a flag that stops that update from being written back to the rows.
 * Both directions use the grid captured on Loaded, so the column must be loaded before either
 * runs.
 */
using DevExpress.Xpf.Grid;
using System;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

namespace VELVAVIK.Framework.WPF.Behaviors
{
	public partial class GridCheckBoxSelectionBehavior : System.Windows.Interactivity.Behavior<UIElement>
	{
		public class UnboundSelectorColumn : GridColumn
		{
			/// <summary>
			/// Cells of this column are read and written by this field name throughout the
			/// enclosing behavior.
			/// </summary>
			public static string CheckedColumnFieldName = "IsSelected_Unbound";

			/// <summary>
			/// Nullable so the header can show a third, mixed state; the default is false.
			/// </summary>
			public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(UnboundSelectorColumn), new PropertyMetadata(false, OnIsCheckedChangedStatic));

			/// <summary>
			/// True only while OnRowCheckStateChanged sets IsChecked, so the change callback
			/// returns early instead of overwriting every row.
			/// </summary>
			private bool _preventCheckedChanged;

			private GridControl _grid;

			public bool? IsChecked
			{
				get
				{
					return (bool?)GetValue(IsCheckedProperty);
				}
				set
				{
					SetValue(IsCheckedProperty, value);
				}
			}

			public UnboundSelectorColumn()
			{
				base.FieldName = CheckedColumnFieldName;
				base.HeaderTemplate = CreateHeaderTemplate();
				base.Width = 40.0;
				// An unbound Boolean column gets its cell values through the grid's
				// CustomUnboundColumnData event, which the enclosing behavior handles.
				base.UnboundType = DevExpress.Data.UnboundColumnType.Boolean;
				base.EditSettings = new DevExpress.Xpf.Editors.Settings.CheckEditSettings();
				base.Fixed = FixedStyle.Left;
				base.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
				base.ShowInColumnChooser = false;
				base.AllowResizing = DevExpress.Utils.DefaultBoolean.False;
				base.AllowColumnFiltering = DevExpress.Utils.DefaultBoolean.False;
				base.AllowSorting = DevExpress.Utils.DefaultBoolean.False;
				base.Loaded += OnLoaded;
			}

			private DataTemplate CreateHeaderTemplate()
			{
				// The header check box binds to DataContext.IsChecked of the enclosing
				// GridColumnHeader, which is how header clicks reach this column's IsChecked.
				string xaml = "<DataTemplate><dxe:CheckEdit Focusable=\"False\" EditValue=\"{Binding Path=DataContext.IsChecked, RelativeSource={RelativeSource Mode=FindAncestor, AncestorType=dxg:GridColumnHeader}}\"/></DataTemplate>";
				// The parser context maps the default, x, dxe and dxg prefixes used in the string
				// above, so the DevExpress elements resolve.
				ParserContext parserContext = new ParserContext();
				parserContext.XmlnsDictionary.Add(string.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
				parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
				parserContext.XmlnsDictionary.Add("dxe", "http://schemas.devexpress.com/winfx/2008/xaml/editors");
				parserContext.XmlnsDictionary.Add("dxg", "http://schemas.devexpress.com/winfx/2008/xaml/grid");
				return (DataTemplate)XamlReader.Parse(xaml, parserContext);
			}

			private static void OnIsCheckedChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				((UnboundSelectorColumn)d).OnIsCheckedChanged(d, e);
			}

			private void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (_preventCheckedChanged)
				{
					return;
				}
				bool check = (bool)e.NewValue;
				// Row handles 0 to VisibleRowCount - 1 are the visible rows, so rows hidden by a
				// filter keep their values.
				for (int i = 0; i < _grid.VisibleRowCount; i++)
				{
					_grid.SetCellValue(i, this, check);
				}
			}

			private void OnLoaded(object sender, RoutedEventArgs e)
			{
				_grid = ((GridViewBase)base.View).Grid;
			}

			public void OnRowCheckStateChanged(System.Collections.IList checkedItemsSource)
			{
				// Example: 0 checked items gives false; 5 checked items with 5 visible rows gives
				// true; 2 of 5 leaves null, the mixed state.
				bool? isChecked = null;
				if (checkedItemsSource.Count == 0)
				{
					isChecked = false;
				}
				else if (checkedItemsSource.Count == _grid.VisibleRowCount)
				{
					isChecked = true;
				}
				_preventCheckedChanged = true;
				IsChecked = isChecked;
				_preventCheckedChanged = false;
			}
		}
	}
}
