using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    /// <summary>
    /// Markiert den gesamten Text einer TextBox, die während ForceSelectAll den Tastaturfokus bekommt.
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
        /// Führt die Aktion aus; eine TextBox, die dabei fokussiert wird, markiert ihren ganzen Text.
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
