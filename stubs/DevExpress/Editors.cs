// Stand-in for DevExpress.Xpf.Editors (DevExpress WPF editors, not served): the editors are WPF
// Controls that host a TextBox as their edit core; values are kept in dependency properties and
// changes go through the edit strategy, which raises EditValueChanging/EditValueChanged.
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Editors.EditStrategy;
using DevExpress.Xpf.Editors.Popups;

namespace DevExpress.Xpf.Editors
{
	public enum MaskType { None, Simple }
	public enum PopupCloseMode { Normal, Cancel }
	public enum HighlightedTextCriteria { StartsWith }

	public class EditValueChangedEventArgs : RoutedEventArgs
	{
		public EditValueChangedEventArgs(object oldValue, object newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }
	}

	public class EditValueChangingEventArgs : RoutedEventArgs
	{
		public EditValueChangingEventArgs(object oldValue, object newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }
	}

	public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);
	public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);

	public class BaseEditStyleSettings : DependencyObject
	{
	}

	public class CheckedComboBoxStyleSettings : BaseEditStyleSettings
	{
	}

	public abstract class BaseEdit : Control
	{
		public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue), (d, v) => ((BaseEdit)d).CoerceEditValue(v)));

		private EditStrategyBase _editStrategy;

		public object EditValue
		{
			get { return GetValue(EditValueProperty); }
			set { SetValue(EditValueProperty, value); }
		}

		public bool CausesValidation { get; set; }

		public BaseEditStyleSettings StyleSettings { get; set; }

		public event EditValueChangedEventHandler EditValueChanged;
		public event EditValueChangingEventHandler EditValueChanging;

		internal EditStrategyBase EditStrategy
		{
			get { return _editStrategy ?? (_editStrategy = CreateEditStrategy()); }
		}

		protected virtual EditStrategyBase CreateEditStrategy()
		{
			return new EditStrategyBase(this);
		}

		private object CoerceEditValue(object value)
		{
			if (!Equals(value, EditValue))
				EditValueChanging?.Invoke(this, new EditValueChangingEventArgs(EditValue, value));
			return value;
		}

		private void OnEditValueChanged(object oldValue, object newValue)
		{
			EditStrategy.EditValueChanged(oldValue, newValue);
		}

		internal void RaiseEditValueChanged(object oldValue, object newValue)
		{
			OnEditValueChangedCore(oldValue, newValue);
			EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));
		}

		internal virtual void OnEditValueChangedCore(object oldValue, object newValue)
		{
		}
	}

	public abstract class TextEditBase : BaseEdit
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextEditBase),
			new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEditBase)d).OnTextChanged((string)e.NewValue)));

		private readonly TextBox _editCore;
		private bool _syncing;

		protected TextEditBase()
		{
			_editCore = new TextBox();
			_editCore.SetBinding(TextBox.TextProperty, new Binding("Text") { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
			AddVisualChild(_editCore);
			AddLogicalChild(_editCore);
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public string DisplayText
		{
			get { return _editCore.Text; }
		}

		public FrameworkElement EditCore
		{
			get { return _editCore; }
		}

		public string SelectedText
		{
			get { return _editCore.SelectedText; }
			set { _editCore.SelectedText = value; }
		}

		public int CaretIndex
		{
			get { return _editCore.CaretIndex; }
			set { _editCore.CaretIndex = value; }
		}

		public int SelectionLength
		{
			get { return _editCore.SelectionLength; }
			set { _editCore.SelectionLength = value; }
		}

		public int SelectionStart
		{
			get { return _editCore.SelectionStart; }
			set { _editCore.SelectionStart = value; }
		}

		public void Select(int start, int length)
		{
			_editCore.Select(start, length);
		}

		private void OnTextChanged(string text)
		{
			if (_syncing)
				return;
			_syncing = true;
			try { EditValue = text; }
			finally { _syncing = false; }
		}

		internal override void OnEditValueChangedCore(object oldValue, object newValue)
		{
			if (_syncing)
				return;
			_syncing = true;
			try { Text = Convert.ToString(newValue, CultureInfo.CurrentCulture) ?? string.Empty; }
			finally { _syncing = false; }
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		protected override Visual GetVisualChild(int index)
		{
			if (index != 0)
				throw new ArgumentOutOfRangeException(nameof(index));
			return _editCore;
		}

		protected override IEnumerator LogicalChildren
		{
			get { return new object[] { _editCore }.GetEnumerator(); }
		}

		protected override Size MeasureOverride(Size constraint)
		{
			_editCore.Measure(constraint);
			return _editCore.DesiredSize;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			_editCore.Arrange(new Rect(arrangeBounds));
			return arrangeBounds;
		}
	}

	public class TextEdit : TextEditBase
	{
		/// <summary>
		/// Mask settings are only stored here. This stub neither filters typed text nor formats the
		/// display. DevExpress TextEdit applies the mask to input and, with MaskUseAsDisplayFormat
		/// set, to the shown text.
		/// </summary>
		public string Mask { get; set; }
		public MaskType MaskType { get; set; }
		public bool MaskUseAsDisplayFormat { get; set; }
		public CultureInfo MaskCulture { get; set; }
		public char MaskPlaceHolder { get; set; } = '_';
	}

	public class PopupBaseEdit : TextEdit
	{
		public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(PopupBaseEdit),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((PopupBaseEdit)d).OnIsPopupOpenChanged((bool)e.NewValue)));

		public bool IsPopupOpen
		{
			get { return (bool)GetValue(IsPopupOpenProperty); }
			set { SetValue(IsPopupOpenProperty, value); }
		}

		public PopupCloseMode PopupCloseMode { get; private set; }

		public EditorPopupBase Popup { get; private set; }

		public void ClosePopup(PopupCloseMode closeMode = PopupCloseMode.Normal)
		{
			PopupCloseMode = closeMode;
			IsPopupOpen = false;
		}

		protected void AcceptPopupValue()
		{
			EditStrategy.AcceptPopupValueInternal(GetPopupValue());
		}

		internal virtual object GetPopupValue()
		{
			return EditValue;
		}

		protected virtual PopupSettings CreatePopupSettings()
		{
			return new PopupSettings(this);
		}

		internal virtual object CreatePopupContent()
		{
			return null;
		}

		protected virtual void DestroyPopupContent(EditorPopupBase popup)
		{
			popup.PopupContent = null;
		}

		protected virtual void OnPopupClosed()
		{
		}

		private void OnIsPopupOpenChanged(bool isOpen)
		{
			if (isOpen)
			{
				PopupCloseMode = PopupCloseMode.Normal;
				Popup = CreatePopupSettings().CreatePopup();
				Popup.PlacementTarget = this;
				Popup.Placement = PlacementMode.Bottom;
				Popup.PopupContent = CreatePopupContent();
				Popup.IsOpen = true;
			}
			else if (Popup != null)
			{
				if (PopupCloseMode == PopupCloseMode.Normal)
					AcceptPopupValue();
				Popup.IsOpen = false;
				OnPopupClosed();
				DestroyPopupContent(Popup);
			}
		}
	}

	public class LookUpEditBase : PopupBaseEdit
	{
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(LookUpEditBase));
		public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(LookUpEditBase),
			new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((LookUpEditBase)d).OnSelectedIndexChanged((int)e.NewValue)));

		private bool _syncingIndex;

		public object ItemsSource
		{
			get { return GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public int SelectedIndex
		{
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		/// <summary>
		/// Only stored here: typing always reaches the edit core. DevExpress blocks typing in the
		/// box when IsTextEditable is false.
		/// </summary>
		public bool? IsTextEditable { get; set; } = true;

		internal IList Items
		{
			get
			{
				var list = new ArrayList();
				if (ItemsSource is IEnumerable items)
					foreach (var item in items)
						list.Add(item);
				return list;
			}
		}

		/// <summary>
		/// This stub has no ValueMember and matches whole items by Equals. DevExpress compares the
		/// key with each item's ValueMember value.
		/// </summary>
		public object GetItemByKeyValue(object value)
		{
			foreach (var item in Items)
				if (Equals(item, value))
					return item;
			return null;
		}

		internal override void OnEditValueChangedCore(object oldValue, object newValue)
		{
			base.OnEditValueChangedCore(oldValue, newValue);
			_syncingIndex = true;
			try { SelectedIndex = Items.IndexOf(GetItemByKeyValue(newValue)); }
			finally { _syncingIndex = false; }
		}

		private void OnSelectedIndexChanged(int index)
		{
			if (_syncingIndex)
				return;
			var items = Items;
			EditValue = index >= 0 && index < items.Count ? items[index] : null;
		}

		internal override object CreatePopupContent()
		{
			var list = new ListBox { ItemsSource = Items };
			list.SelectedIndex = SelectedIndex;
			return list;
		}

		internal override object GetPopupValue()
		{
			if (Popup?.PopupContent is Selector selector && selector.SelectedItem != null)
				return selector.SelectedItem;
			return EditValue;
		}
	}

	public class ComboBoxEdit : LookUpEditBase
	{
		protected override EditStrategyBase CreateEditStrategy()
		{
			return new ComboBoxEditStrategy(this);
		}

		protected override void OnPreviewMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
		{
			base.OnPreviewMouseWheel(e);
			if (!e.Handled)
			{
				var strategy = (ComboBoxEditStrategy)EditStrategy;
				e.Handled = e.Delta < 0 ? strategy.SpinDown() : strategy.SpinUp();
			}
		}
	}

	public class SearchControl : Control
	{
		public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register("SearchText", typeof(string), typeof(SearchControl),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public string SearchText
		{
			get { return (string)GetValue(SearchTextProperty); }
			set { SetValue(SearchTextProperty, value); }
		}
	}

	public interface IInplaceBaseEdit
	{
		string HighlightedText { get; set; }
		HighlightedTextCriteria HighlightedTextCriteria { get; set; }
	}

	public class InplaceBaseEdit : Control, IInplaceBaseEdit
	{
		public string HighlightedText { get; set; }
		public HighlightedTextCriteria HighlightedTextCriteria { get; set; }
	}

	/// <summary>
	/// Empty in this stub. DevExpress CheckEdit has an IsChecked property kept in step with
	/// EditValue.
	/// </summary>
	public class CheckEdit : BaseEdit
	{
	}

	public class EditStrategyBase
	{
		public EditStrategyBase(BaseEdit editor)
		{
			Editor = editor;
		}

		protected BaseEdit Editor { get; private set; }

		public virtual void EditValueChanged(object oldValue, object newValue)
		{
			Editor.RaiseEditValueChanged(oldValue, newValue);
		}

		protected internal virtual void AcceptPopupValueInternal(object editValue)
		{
			Editor.EditValue = editValue;
		}
	}

	/// <summary>Calendar of a date editor; DateTime holds the chosen date.</summary>
	public class DateEditCalendar : Control
	{
		public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register("DateTime", typeof(DateTime), typeof(DateEditCalendar),
			new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public DateTime DateTime
		{
			get { return (DateTime)GetValue(DateTimeProperty); }
			private set { SetValue(DateTimeProperty, value); }
		}

		protected Button ClearButton { get; set; }

		public void SetNewDateTime(DateTime dateTime)
		{
			DateTime = dateTime;
		}
	}
}

namespace DevExpress.Xpf.Editors.EditStrategy
{
	public class ItemsProvider
	{
		private readonly LookUpEditBase _editor;

		internal ItemsProvider(LookUpEditBase editor)
		{
			_editor = editor;
		}

		/// <summary>The stand-in keeps one data view: the editor's items in their order.</summary>
		public object CurrentDataViewHandle
		{
			get { return _editor; }
		}

		public int GetCount(object handle)
		{
			return _editor.Items.Count;
		}

		public object GetItemByControllerIndex(int index, object handle)
		{
			var items = _editor.Items;
			return index >= 0 && index < items.Count ? items[index] : null;
		}
	}

	public class ComboBoxEditStrategy : EditStrategyBase
	{
		public ComboBoxEditStrategy(ComboBoxEdit editor)
			: base(editor)
		{
			ItemsProvider = new ItemsProvider(editor);
		}

		protected new ComboBoxEdit Editor
		{
			get { return (ComboBoxEdit)base.Editor; }
		}

		protected ItemsProvider ItemsProvider { get; private set; }

		protected object CurrentDataViewHandle
		{
			get { return ItemsProvider.CurrentDataViewHandle; }
		}

		protected internal virtual bool SpinDown()
		{
			int next = Editor.SelectedIndex + 1;
			if (next >= ItemsProvider.GetCount(CurrentDataViewHandle))
				return false;
			Editor.SelectedIndex = next;
			return true;
		}

		protected internal virtual bool SpinUp()
		{
			int previous = Editor.SelectedIndex - 1;
			if (previous < 0)
				return false;
			Editor.SelectedIndex = previous;
			return true;
		}
	}
}

namespace DevExpress.Xpf.Editors.Popups
{
	public class EditorPopupBase : Popup
	{
		public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register("PopupContent", typeof(object), typeof(EditorPopupBase),
			new PropertyMetadata(null, (d, e) => ((EditorPopupBase)d).Child = e.NewValue as UIElement));

		public object PopupContent
		{
			get { return GetValue(PopupContentProperty); }
			set { SetValue(PopupContentProperty, value); }
		}
	}

	public class PopupSettings
	{
		public PopupSettings(PopupBaseEdit editor)
		{
		}

		protected internal virtual EditorPopupBase CreatePopup()
		{
			return new EditorPopupBase();
		}
	}
}

namespace DevExpress.Xpf.Editors.Popups.Calendar
{
	public class CalendarCellButton : Button
	{
	}
}

namespace DevExpress.Xpf.Editors.Settings
{
	public class BaseEditSettings : DependencyObject
	{
	}

	public class CheckEditSettings : BaseEditSettings
	{
	}
}
