/*
 * Mirrors four states of one adorned element, keyboard focus within, mouse over, visibility and
 * enabled, into dependency properties on a control meant to sit inside an adorner's template, so
 * the template's triggers and bindings can follow the element it covers. The constructor
 * subscribes to the element's change events and copies the current values, and each handler then
 * writes the new value into the matching property. TemplatedAdornerHelper creates one of these for
 * each adorner it shows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VELVAVIK.Framework.WPF
{
	/// <summary>
	/// Use to host any controls as adorners
	/// </summary>
	public class AdornerContentControl : Control
	{
		#region fields
		/// <summary>
		/// Set once by the constructor and never replaced; the event subscriptions made there point
		/// back at this instance.
		/// </summary>
		private UIElement _adornedElement;
		#endregion fields

		#region ctor
		public AdornerContentControl(UIElement adornedElement)
		{
			// A null element throws before any subscription is made, so an instance always has an
			// element to mirror.
			if (adornedElement == null)
			{
				throw new ArgumentNullException("adornedElement");
			}
			if (_adornedElement != null)
			{
				_adornedElement.IsKeyboardFocusWithinChanged -= AdornedElement_IsKeyboardFocusWithinChanged;
				_adornedElement.MouseEnter -= AdornedElement_MouseEnter;
				_adornedElement.MouseLeave -= AdornedElement_MouseLeave;
				_adornedElement.IsVisibleChanged -= AdornedElement_IsVisibleChanged;
			}
			_adornedElement = adornedElement;
			_adornedElement.IsKeyboardFocusWithinChanged += AdornedElement_IsKeyboardFocusWithinChanged;
			_adornedElement.MouseEnter += AdornedElement_MouseEnter;
			_adornedElement.MouseLeave += AdornedElement_MouseLeave;
			_adornedElement.IsVisibleChanged += AdornedElement_IsVisibleChanged;
			_adornedElement.IsEnabledChanged += AdornedElement_IsEnabledChanged;

			// Copies the current state because the change events only report later transitions;
			// without this, a control created while the mouse is already over the element would
			// read false until the mouse leaves and enters again.
			IsKeyboardFocusWithinAdornedElement = adornedElement.IsKeyboardFocusWithin;
			IsMouseOverAdornedElement = adornedElement.IsMouseOver;
			IsVisibleAdornedElement = adornedElement.IsVisible;
			IsEnabledAdornedElement = adornedElement.IsEnabled;
		}
		#endregion ctor

		#region properties
		public static readonly DependencyProperty IsKeyboardFocusWithinAdornedElementProperty = DependencyPropertyHelper<AdornerContentControl>.Register(c => c.IsKeyboardFocusWithinAdornedElement, false);
		public static readonly DependencyProperty IsMouseOverAdornedElementProperty = DependencyPropertyHelper<AdornerContentControl>.Register(c => c.IsMouseOverAdornedElement, false);
		public static readonly DependencyProperty IsVisibleAdornedElementProperty = DependencyPropertyHelper<AdornerContentControl>.Register(c => c.IsVisibleAdornedElement, false);
		public static readonly DependencyProperty IsEnabledAdornedElementProperty = DependencyPropertyHelper<AdornerContentControl>.Register(c => c.IsEnabledAdornedElement, true);

		public UIElement AdornedElement
		{
			get { return this._adornedElement; }
		}
		#endregion properties

		#region events
		/// <summary>
		/// Mouse events carry no new value, so enter and leave set fixed true and false.
		/// </summary>
		private void AdornedElement_MouseLeave(object sender, MouseEventArgs e)
		{
			IsMouseOverAdornedElement = false;
		}
		private void AdornedElement_MouseEnter(object sender, MouseEventArgs e)
		{
			IsMouseOverAdornedElement = true;
		}
		/// <summary>
		/// For these property-changed events e.NewValue is a boxed bool, so the cast yields the new
		/// state directly.
		/// </summary>
		private void AdornedElement_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			IsKeyboardFocusWithinAdornedElement = (bool)e.NewValue;
		}
		private void AdornedElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			IsVisibleAdornedElement = (bool)e.NewValue;
		}
		private void AdornedElement_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			IsEnabledAdornedElement = (bool)e.NewValue;
		}
		#endregion events

		#region bind props from adorned element
		public bool IsKeyboardFocusWithinAdornedElement
		{
			get { return (bool)GetValue(IsKeyboardFocusWithinAdornedElementProperty); }
			set { SetValue(IsKeyboardFocusWithinAdornedElementProperty, value); }
		}
		public bool IsMouseOverAdornedElement
		{
			get { return (bool)GetValue(IsMouseOverAdornedElementProperty); }
			set { SetValue(IsMouseOverAdornedElementProperty, value); }
		}
		public bool IsVisibleAdornedElement
		{
			get { return (bool)GetValue(IsVisibleAdornedElementProperty); }
			set { SetValue(IsVisibleAdornedElementProperty, value); }
		}
		public bool IsEnabledAdornedElement
		{
			get { return (bool)GetValue(IsEnabledAdornedElementProperty); }
			set { SetValue(IsEnabledAdornedElementProperty, value); }
		}
		#endregion
	}
}
