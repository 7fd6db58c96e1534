/*
 * Clears a DevExpress TextEdit that holds zero when the user presses the left mouse button on it.
 * ResetText writes "0" back into an empty editor. Both static handlers ignore a sender that is not
 * a TextEdit.
 */
using DevExpress.Xpf.Editors;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class TextEditRemoveZeroBehavior : Behavior<TextEditBase>, ICloneable
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseLeftButtonDown += RemoveText;
        }

        public static void ResetText(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextEdit;
            if (textBox != null && textBox.Text == string.Empty)
                textBox.Text = 0.ToString();
        }

        public static void RemoveText(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextEdit;
            decimal result;
            // Any text that parses to zero in the current culture, such as "0.00", is cleared, and
            // unparsable text is kept.
            if (textBox != null && decimal.TryParse(textBox.Text, out result) && result == 0)
                textBox.Text = string.Empty;
        }

        

        /// <summary>
        /// The behavior holds no state, so a fresh instance serves as the clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return new TextEditRemoveZeroBehavior();
        }
    }
}
