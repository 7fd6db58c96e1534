/*
 * Turns a toggle button into a drop-down opener: checking it opens its ContextMenu anchored to the
 * button, and closing that menu unchecks it. When ContextMenu changes, the placement target and
 * Closed handler move from the old menu to the new one. When HandleMouseLeftButtonUp is true,
 * mouse-up toggles the button directly instead of going through base handling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VELVAVIK.Core.WPF.SharedUI.Controls
{
    public partial class DropDownToggleButton : ToggleButton
    {
        public static readonly DependencyProperty HandleMouseLeftButtonUpProperty = DependencyProperty.Register(
            "HandleMouseLeftButtonUp", typeof(bool), typeof(DropDownToggleButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DropDownToggleButton()
        {
            InitializeComponent();
        }

        static DropDownToggleButton()
        {
            // Overriding the metadata here runs OnContextMenuChanged for every menu assigned to
            // any instance, including one set in XAML.
            ContextMenuProperty.OverrideMetadata(typeof(DropDownToggleButton),
                new FrameworkPropertyMetadata(OnContextMenuChanged));
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownToggleButton button = (DropDownToggleButton)d;

            // Detaching the old menu keeps it from anchoring to, or unchecking, this button after
            // it has been replaced.
            if (e.OldValue != null)
            {
                var menu = e.OldValue as ContextMenu;
                menu.PlacementTarget = null;
                menu.Closed -= button.ContextMenu_Closed;
            }
            if (e.NewValue != null)
            {
                var menu = e.NewValue as ContextMenu;
                menu.PlacementTarget = button;
                menu.Closed += button.ContextMenu_Closed;
            }
        }

        public bool HandleMouseLeftButtonUp
        {
            get { return (bool)GetValue(HandleMouseLeftButtonUpProperty); }
            set { SetValue(HandleMouseLeftButtonUpProperty, value); }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsChecked == true && ContextMenu != null)
            {
                ContextMenu.IsEnabled = true;
                ContextMenu.IsOpen = true;
                // Hit testing stays off while the menu is open, so clicks on the button cannot
                // re-toggle it; ContextMenu_Closed restores it.
                IsHitTestVisible = false;
            }
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            IsHitTestVisible = true;
            // Unchecking after close lets the next click check the button and reopen the menu.
            IsChecked = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (HandleMouseLeftButtonUp)
            {
                // Toggling here and marking the event handled skips the base handling, so the
                // capture taken on button down is released here, which also ends the pressed state.
                IsChecked = !IsChecked;
                ReleaseMouseCapture();
                e.Handled = true;
            }
            else
            {
                base.OnMouseLeftButtonUp(e);
            }
        }
    }
}
