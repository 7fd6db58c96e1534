using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    /// <summary>
    /// Selects the whole text of a TextBox that gets the keyboard focus during ForceSelectAll.
    /// </summary>
    public static class TextBoxSelectAllBehavior
    {
        [ThreadStatic]
        private static int _forceSelectAllCounter;

        static TextBoxSelectAllBehavior()
        {
            EventManager.RegisterClassHandler(typeof(TextBoxBase), UIElement.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(HandleGotKeyboardFocus), true);
        }

        /// <summary>
        /// Runs the action; a TextBox focused meanwhile selects its whole text.
        /// </summary>
        public static void ForceSelectAll(Action action)
        {
            _forceSelectAllCounter++;
            try
            {
                action();
            }
            finally
            {
                _forceSelectAllCounter--;
            }
        }

        private static void HandleGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (_forceSelectAllCounter > 0 && e.NewFocus == sender)
            {
                ((TextBoxBase)sender).SelectAll();
            }
        }
    }
}
