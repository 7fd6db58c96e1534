/*
 * Clears a text box that holds zero when the user presses the left mouse button on it, so typing
 * starts from an empty field. ResetText does the reverse and writes "0" into an empty box. Both
 * static handlers act only when the sender is a TextBox, and do nothing for any other TextBoxBase.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class TextBoxRemoveZeroBehavior : Behavior<TextBoxBase>, ICloneable
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseLeftButtonDown += RemoveText;
        }

        public static void ResetText(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null && textBox.Text == string.Empty)
                textBox.Text = 0.ToString();
        }

        public static void RemoveText(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            decimal result;
            // TryParse uses the current culture, so "0", "0.00" or "-0" all count as zero and are
            // cleared, while text that does not parse is left as it is.
            if (textBox != null && decimal.TryParse(textBox.Text, out result) && result == 0)
                textBox.Text = string.Empty;
        }


        /// <summary>
        /// The behavior has no fields, so a new unattached instance is a full copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return new TextBoxRemoveZeroBehavior();
        }
    }
}
