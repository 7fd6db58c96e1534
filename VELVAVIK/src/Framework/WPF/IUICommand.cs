namespace VELVAVIK.Framework.WPF
{
    using System.Windows.Input;

    /// <summary>
    /// Command that also carries its display text, shortcut gesture and tooltip.
    /// </summary>
    public interface IUICommand : ICommand
    {
        /// <summary>
        /// Gets or sets the accelerator key for this command.
        /// </summary>
        Key Key { get; set; }

        /// <summary>
        /// Gets or sets the accelerator modifier keys for this command.
        /// </summary>
        ModifierKeys Modifiers { get; set; }

        /// <summary>
        /// Gets the input gesture, in string form, that is associated with this command.
        /// </summary>
        string InputGestureText { get; }

        /// <summary>
        /// Gets or sets the text associated with this command.
        /// </summary>
        string Text { get; set; }


        /// <summary>
        /// Text shown as the tooltip for this command.
        /// </summary>
        string ToolTipText { get; set; }

        /// <summary>
        /// Tells the command that it should re-evaluate its execution status.
        /// This raises CanExecuteChanged.
        /// </summary>
        void RaiseCanExecuteChanged();
    }
}
