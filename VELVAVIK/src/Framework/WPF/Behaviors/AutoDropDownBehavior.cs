/*
 * Opens the combo box's drop-down when it gets focus, but only if ViewHelper.IsAncestor, given the
 * keyboard-focused element and the combo box, returns true.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class AutoDropDownBehavior : Behavior<ComboBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.GotFocus += (sender, e) =>
            {
                if (!ViewHelper.IsAncestor((System.Windows.DependencyObject)Keyboard.FocusedElement, (System.Windows.DependencyObject)sender, false))
                    return;
                AssociatedObject.IsDropDownOpen = true;
            };
        }
    }
}
