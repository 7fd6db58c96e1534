/*
 * Selects all text of a DevExpress ComboBoxEdit when a left click in its parent gives it keyboard
 * focus from outside. While the editor is loaded, preview mouse-down and mouse-up handlers sit on
 * its parent; mouse-down sets a shared flag when focus was outside the editor. Mouse-up, if the
 * flag is set and the inner edit part is a TextBox, queues SelectAll and clears the flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class ComboBoxEditSelectAllBehavior : Behavior<ComboBoxEdit>, ICloneable
    {
        /// <summary>
        /// Set on mouse-down and consumed on the next mouse-up; it links the two handlers.
        /// </summary>
        private bool _selectAllOnMouseUp;


        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
        }


        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
        }


        /// <summary>
        /// Handlers go on the parent, not the editor, and are removed on Unloaded, so they are
        /// active only while the editor is in the tree.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)AssociatedObject.Parent).PreviewMouseLeftButtonDown += AssociatedObject_MouseDown;
            ((FrameworkElement)AssociatedObject.Parent).PreviewMouseLeftButtonUp += AssociatedObject_MouseUp;
        }


        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)AssociatedObject.Parent).PreviewMouseLeftButtonDown -= AssociatedObject_MouseDown;
            ((FrameworkElement)AssociatedObject.Parent).PreviewMouseLeftButtonUp -= AssociatedObject_MouseUp;
        }


        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press that comes while focus is outside the editor sets the flag, so clicks
            // in an editor that already has focus keep their caret position.
            if (!AssociatedObject.IsKeyboardFocusWithin)
            {
                _selectAllOnMouseUp = true;
            }
        }

        
        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var tb = AssociatedObject.EditCore as TextBox;
            if (tb != null && _selectAllOnMouseUp)
            {
                // Queued on the dispatcher so the selection is made after the current mouse-up has
                // been processed, not during it.
                Dispatcher.BeginInvoke((Action)(() => tb?.SelectAll()));
                _selectAllOnMouseUp = false;
            }
        }


        /// <summary>
        /// A clone starts with the flag cleared and no attached control.
        /// </summary>
        object ICloneable.Clone()
        {
            return new ComboBoxEditSelectAllBehavior();
        }
    }
}
