/*
 * Edits a date through the simple mask "99/99/9999" with a calendar in the drop-down popup. Popup
 * creation goes through the nested settings class into CreatePopup, which waits for the popup's
 * content to be set and loaded, then finds the DateEditCalendar in it and wires its clear button
 * and mouse handlers; DestroyPopupContent unwires them before the content goes away. Key and mouse
 * input on the text part go through MaskTextEditHelper in a before-base-after sequence, with
 * date/time literal handling always on. Clicking a day cell closes the popup, and the clear button
 * empties the value and closes it.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Popups;
using DevExpress.Xpf.Editors.Popups.Calendar;
using VELVAVIK.Framework.WPF.Helper;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VELVAVIK.Framework.WPF.Controls
{
    public class MaskDateEdit : PopupBaseEdit
    {
        public MaskDateEdit()
        {
            MaskType = MaskType.Simple;
            // The slashes count as separators for MaskTextEditHelper only when the mask culture's
            // date separator starts with '/'.
            Mask = "99/99/9999";
            MaskUseAsDisplayFormat = true;
            CausesValidation = false;
        }

        protected override PopupSettings CreatePopupSettings()
        {
            // The callback given to CreatePopup builds the default popup, so the base popup is
            // always created first and this class only adds hooks to it.
            return new MaskDateEditPopupSettings(this,
                                                 popupBaseMethod => CreatePopup(popupBaseMethod));
        }

        private EditorPopupBase CreatePopup(Func<EditorPopupBase> createPopupBaseMethod)
        {
            var popup = createPopupBaseMethod();
            // PopupContent is not yet set when the popup is built, so a notifier on that property
            // reports when the content arrives.
            var notifier = new PropertyChangeNotifier(popup, new PropertyPath("PopupContent"));

            // The handler starts as null so the lambda can refer to itself and unsubscribe after
            // its first run; loadedHandler below uses the same pattern.
            EventHandler popupContentChangedHandler = null;
            popupContentChangedHandler = (s, e) =>
                {
                    RoutedEventHandler loadedHandler = null;
                    loadedHandler = (s2, e2) =>
                        {
                            // The search runs from Loaded, not from the content change, so the
                            // content's visual tree can be walked.
                            var calendar = FindCalendarInPopup();
                            if (calendar != null)
                            {
                                OnCalendarInitialized(calendar);
                            }
                            ((FrameworkElement)popup.PopupContent).Loaded -= loadedHandler;
                        };
                    // When the content is not a FrameworkElement, no Loaded hook is added and the
                    // calendar is not wired for this popup.
                    if (popup.PopupContent is FrameworkElement)
                    {
                        ((FrameworkElement)popup.PopupContent).Loaded += loadedHandler;
                    }

                    // Detached after the first change, so a later replacement of the content is
                    // not wired again by this notifier.
                    notifier.ValueChanged -= popupContentChangedHandler;
                };

            notifier.ValueChanged += popupContentChangedHandler;

            return popup;
        }

        protected override void DestroyPopupContent(EditorPopupBase popup)
        {
            // Unwiring runs before the base call, while the calendar can still be found under
            // Popup.PopupContent.
            var calendar = FindCalendarInPopup();
            if (calendar != null)
            {
                OnCalendarDeinitialize(calendar);
            }
            base.DestroyPopupContent(popup);
        }

        private void OnCalendarInitialized(DateEditCalendar calendar)
        {
            // An unset date reads as DateTime.MinValue; moving it to today keeps the calendar from
            // opening at year 1.
            if (calendar.DateTime == DateTime.MinValue)
            {
                calendar.SetNewDateTime(DateTime.Today);
            }

            // ClearButton is not public on DateEditCalendar, so it is read by reflection; the null
            // check covers a calendar without the button.
            var clearButton = (Button)typeof(DateEditCalendar)
                                          .GetProperty("ClearButton", BindingFlags.Instance | BindingFlags.NonPublic)
                                          .GetValue(calendar);
            if (clearButton != null)
            {
                clearButton.Click += ClearButton_Click;
            }
            calendar.PreviewMouseDown += HandleCalendar_PreviewMouse;
            calendar.PreviewMouseUp += HandleCalendar_PreviewMouse;
            // Passing true for handledEventsToo lets this handler see MouseUp even after the
            // calendar's own cells have marked it handled.
            calendar.AddHandler(MouseUpEvent, new MouseButtonEventHandler(HandleCalendar_MouseUp), true);
        }

        private void OnCalendarDeinitialize(DateEditCalendar calendar)
        {
            var clearButton = (Button)typeof(DateEditCalendar )
                                          .GetProperty("ClearButton", BindingFlags.Instance | BindingFlags.NonPublic)
                                          .GetValue(calendar);
            if (clearButton != null)
            {
                clearButton.Click -= ClearButton_Click;
            }
            calendar.PreviewMouseDown -= HandleCalendar_PreviewMouse;
            calendar.PreviewMouseUp -= HandleCalendar_PreviewMouse;
            // RemoveHandler compares delegates by target and method, so this new delegate removes
            // the one added in OnCalendarInitialized.
            calendar.RemoveHandler(MouseUpEvent, new MouseButtonEventHandler(HandleCalendar_MouseUp));
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // SetCurrentValue changes EditValue and IsPopupOpen without replacing any binding set
            // on them.
            this.SetCurrentValue(EditValueProperty, null);
            this.SetCurrentValue(IsPopupOpenProperty, false);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // A false result (Delete at the end of the text, Backspace at the start) skips base
            // handling and the after-step entirely.
            if (!MaskTextEditHelper.HandlePreviewKeyDownBefore(e.Key, this,
                                                                    out bool increaseCaretIndex,
                                                                    out int? newCaretIndex))
            {
                return;
            }

            // In read mode Alt+Down returns before base, so base never handles that combination.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt) &&
                Keyboard.IsKeyDown(Key.Down) &&
                WPF.StyleSettings.GetReadMode(this)) return;

            base.OnPreviewKeyDown(e);

            // False means a separator was typed into an empty segment; marking the key handled
            // keeps later handlers from acting on it.
            if (!MaskTextEditHelper.HandlePreviewKeyDownAfter(e.Key, this,
                                                                   dateTimeLiteralBehavior: true,
                                                                   increaseCaretIndex: increaseCaretIndex,
                                                                   newCaretIndex: newCaretIndex))
            {
                e.Handled = true;
            }
            // Enter closes the popup only after base has processed the key.
            if (e.Key == Key.Return)
                ClosePopup(PopupCloseMode.Normal);
        }

        private void HandleCalendar_PreviewMouse(object sender, MouseButtonEventArgs e)
        {
            UserEvents.MarkUserChanged(this, e, true);
        }

        private void HandleCalendar_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click may land on an element inside the cell button, so the parent chain is
            // searched when the source itself is not one.
            var button = e.OriginalSource as CalendarCellButton 
                         ?? ViewHelper.GetParentElement< CalendarCellButton>((DependencyObject)e.OriginalSource);

            // Only cells whose content is one or two digits, such as "7" or "23", close the popup;
            // a cell reading "2024" or a month name fails the test and leaves it open.
            if (button != null &&
                (button.Content is string content) && 
                content.Length <= 2 &&
                content.All(c => char.IsDigit(c))
                )
            {
                base.IsPopupOpen = false;
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // The helper runs after base, so its caret change is applied on top of whatever base
            // did with the click.
            MaskTextEditHelper.HandlePreviewMouseDown(this);
        }

        private DateEditCalendar FindCalendarInPopup()
        {
            DateEditCalendar calendar = null;
            if (Popup.PopupContent != null)
            {
                // A null result here leads both callers to skip calendar wiring or unwiring.
                calendar = ViewHelper.FindChildControlElementInVisualTreeHierachySearch<DateEditCalendar>((DependencyObject)Popup.PopupContent, null);
            }
            return calendar;
        }

        /// <summary>
        /// Its only role is to pass popup creation through the callback given by MaskDateEdit.
        /// </summary>
        private class MaskDateEditPopupSettings : PopupSettings
        {
            private Func<Func<EditorPopupBase>, EditorPopupBase> _overriddenCreatePopupMethod;

            public MaskDateEditPopupSettings(PopupBaseEdit popupBaseEdit, Func<Func<EditorPopupBase>, EditorPopupBase> overriddenCreatePopupMethod)
                : base(popupBaseEdit)
            {
                _overriddenCreatePopupMethod = overriddenCreatePopupMethod;
            }

            protected override EditorPopupBase CreatePopup()
            {
                // The base call is wrapped in a lambda so the outer callback decides when the
                // default popup is built.
                return _overriddenCreatePopupMethod(() => base.CreatePopup());
            }
        }
    }
}
