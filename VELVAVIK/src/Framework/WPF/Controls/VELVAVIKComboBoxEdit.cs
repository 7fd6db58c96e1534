/*
 * Extends ComboBoxEdit with its own edit strategy and keyboard and mouse rules. The wheel only
 * reaches the editor while it has focus, read mode blocks Alt+Down and mouse clicks when the text
 * is not editable, Escape and Tab close an open popup on a later dispatcher pass, and Ctrl+C
 * copies the text. A popup closed by cancel still keeps its value after Tab or with checked-combo
 * style settings. It also declares a tunneling PreviewSelectedItemChanging event that handlers can
 * use to veto a new item.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Popups;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace VELVAVIK.Framework.WPF.Controls
{
    public class VELVAVIKComboBoxEdit : ComboBoxEdit
    {


        /// <summary>
        /// With a tunneling strategy, handlers on ancestor elements receive the event before
        /// handlers on the editor.
        /// </summary>
        public static readonly RoutedEvent PreviewSelectedItemChangingEvent =
            EventManager.RegisterRoutedEvent("PreviewSelectedItemChanging",
                                             RoutingStrategy.Tunnel,
                                             typeof(SelectedItemChangingEventHandler),
                                             typeof(VELVAVIKComboBoxEdit));

        public VELVAVIKComboBoxEdit()
        {
            // Tab presses reported through NumPadRedirection close an open popup on a later
            // dispatcher pass.
            NumPadRedirection.AddPreviewTabDownHandler(this, OnPreviewTabDown, true);
        }

        protected override EditStrategyBase CreateEditStrategy()
        {
            return new VELVAVIKComboBoxEditStrategy(this);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Without keyboard focus the wheel event is marked handled before base runs, so base
            // receives it already handled.
            if (!IsKeyboardFocusWithin)
            {
                e.Handled = true;
            }
            base.OnPreviewMouseWheel(e);
        }

        /// <summary>
        /// Holds the key of the current press until the dispatcher reaches ContextIdle;
        /// OnPopupClosed reads it to tell a cancel caused by Tab.
        /// </summary>
        private Key? _lastKey;
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // F4 returns before _lastKey is set and before base runs.
            if (e.Key == Key.F4)
            {
                //this is a workaround to prevent DevExpress from handling key down in this enum edit without dropdown
                //and putting this edit in edit mode
                return;
            }
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt) &&
                Keyboard.IsKeyDown(Key.Down) &&
                WPF.StyleSettings.GetReadMode(this)) return;

            _lastKey = e.Key;

            // The reset is queued at ContextIdle, which runs after Background, so the Escape check
            // below and any popup close triggered by this key still see _lastKey set.
            Dispatcher.BeginInvoke(new System.Action(() => { _lastKey = null; }),
                                   DispatcherPriority.ContextIdle);

            base.OnPreviewKeyDown(e);

            Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The check runs after base and queued work, so it only closes the popup if it
                    // is still open at that point.
                    if (e.Key == Key.Escape && IsPopupOpen)
                    {
                        ClosePopup(PopupCloseMode.Cancel);
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Ctrl+C copies the whole Text, whatever part of it is selected.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.C)
                {
                    Clipboard.SetText(this.Text);
                }
            }
        }
        private void OnPreviewTabDown(object sender, NumPadRoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (IsPopupOpen)
                    {
                        ClosePopup(PopupCloseMode.Normal);
                    }
                }),
                DispatcherPriority.Background);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // In read mode with text that cannot be edited, a click only focuses the editor and is
            // marked handled, so base never sees it.
            if (WPF.StyleSettings.GetReadMode(this) && IsTextEditable != true)
            {
                Focus();
                e.Handled = true;
            }
            else
            {
                base.OnPreviewMouseDown(e);
            }
        }

        protected override void OnPopupClosed()
        {
            // A cancel close is turned into acceptance when the last key was Tab or the style
            // settings are CheckedComboBoxStyleSettings; AcceptPopupValue runs before base
            // finishes the close.
            if (PopupCloseMode == PopupCloseMode.Cancel &&
                (_lastKey == Key.Tab || StyleSettings is CheckedComboBoxStyleSettings))
            {
                AcceptPopupValue();
            }
            base.OnPopupClosed();
        }

        public event SelectedItemChangingEventHandler PreviewSelectedItemChanging
        {
            add
            {
                AddHandler(PreviewSelectedItemChangingEvent, value);
            }
            remove
            {
                RemoveHandler(PreviewSelectedItemChangingEvent, value);
            }
        }

        /// <summary>
        /// Returns true when no handler marked the event handled; a handler vetoes newItem by
        /// setting Handled.
        /// </summary>
        protected internal virtual bool OnPreviewSelectedItemChanging(object newItem)
        {
            var e = new SelectedItemChangingEventArgs(VELVAVIKComboBoxEdit.PreviewSelectedItemChangingEvent, this, newItem);
            RaiseEvent(e);
            return !e.Handled;
        }
    }
}
