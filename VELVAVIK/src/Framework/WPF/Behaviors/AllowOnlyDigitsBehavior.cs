/*
 * Filters key presses on the attached element so that only digits, plus optionally a separator and
 * sign keys, and navigation, editing, function and modifier chords reach it; any other key is
 * marked handled in PreviewKeyDown and never arrives. Both the number pad and the main key row are
 * checked, and the two flags are read on each key press, so changing them after attachment applies
 * from the next key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class AllowOnlyDigitsBehavior : Behavior<UIElement>
    {
        private bool _allowSeperator = false;
        private bool _allowSign = false;

        public bool AllowSeperator
        {
            get { return _allowSeperator; }
            set { _allowSeperator = value; }
        }

        public bool AllowSign
        {
            get { return _allowSign; }
            set { _allowSign = value; }
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown += (sender, e) =>
            {
                bool isKeyFromNumPad = (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                                       || (_allowSeperator && e.Key == Key.Decimal)
                                       || (_allowSign && (e.Key == Key.Subtract || e.Key == Key.Add));

                // OemComma is the only separator accepted from the main row, and OemMinus and
                // OemPlus stand for the signs there.
                bool isKeyFromKeyboard = (e.Key >= Key.D0 && e.Key <= Key.D9)
                                         || (_allowSeperator && e.Key == Key.OemComma)
                                         || (_allowSign && (e.Key == Key.OemMinus || e.Key == Key.OemPlus));

                bool isFunctionKey = (e.Key >= Key.F1 && e.Key <= Key.F24);
                // Any modifier state other than none or Shift alone counts as a command, so chords
                // such as Ctrl+C or Alt+X pass even with a letter key, while Shift+A stays
                // blocked.
                bool isCommandKey = (Keyboard.Modifiers != ModifierKeys.None && Keyboard.Modifiers != ModifierKeys.Shift)
                                    || (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Insert || e.Key == Key.Down
                                        || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Tab
                                        || e.Key == Key.Next || e.Key == Key.Prior || e.Key == Key.Enter || e.Key == Key.Return
                                        || e.Key == Key.Escape || e.Key == Key.Home || e.Key == Key.End);

                // A key is suppressed only when it falls into none of the four groups.
                if (!isKeyFromNumPad && !isCommandKey && !isKeyFromKeyboard && !isFunctionKey)
                    e.Handled = true;
            };
        }
    }
}
