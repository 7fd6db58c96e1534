using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Raised when a view model wants to show another view model as a window, dialog or popup.
    /// </summary>
    public class DialogOrWindowShowingEventArgs : ShowingEventArgs
    {
        public DialogOrWindowShowingEventArgs(ShowStyle showStyle, ViewModelBase viewModel)
            : base(showStyle)
        {
            ViewModel = viewModel;
        }

        public ViewModelBase ViewModel { get; private set; }
    }

    public delegate void DialogOrWindowShowingEventHandler(DialogOrWindowShowingEventArgs eventArgs);

    public delegate void ClosingEventHandler();

    /// <summary>
    /// Asks the presenter to run an action on the UI thread.
    /// </summary>
    public class InvokeInUIEventArgs : EventArgs
    {
        public InvokeInUIEventArgs(Action action, DispatcherPriority dispatcherPriority, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting)
        {
            Action = action;
            DispatcherPriority = dispatcherPriority;
            IgnoreWindowsMessagesWhileExecuting = ignoreWindowsMessagesWhileExecuting;
        }

        public Action Action { get; private set; }

        public DispatcherPriority DispatcherPriority { get; private set; }

        public IgnoreWindowsMessageHandler IgnoreWindowsMessagesWhileExecuting { get; private set; }

        /// <summary>
        /// Set by the presenter on BeginInvokeInUI.
        /// </summary>
        public DispatcherOperation BeginInvokeDispatcherOperation { get; set; }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(FocusArgument focusArgument, bool preventValidation)
        {
            FocusArgument = focusArgument;
            PreventValidation = preventValidation;
        }

        public FocusArgument FocusArgument { get; private set; }

        public bool PreventValidation { get; private set; }
    }

    public enum FocusArgument
    {
        FirstControl,
        LogicalFocus,
        FirstControl_IfViewIsActiveWindow,
        MoveFocusForwardWithTabSimulation,
        MoveFocusBackwardWithTabSimulation
    }

    /// <summary>
    /// How a view is covered while an action runs.
    /// </summary>
    public enum DisableOverlayMode
    {
        TransparentView,
        TransparentOverlay,
        TransparentWindow,
        BlackWindow
    }

    /// <summary>
    /// Raised when the user closes a view; Cancel keeps it open.
    /// </summary>
    public class ViewClosingEventArgs : CancelEventArgs
    {
        public ViewClosingEventArgs(object closingSource)
        {
            ClosingSource = closingSource;
        }

        public object ClosingSource { get; private set; }
    }

    [Flags]
    public enum ButtonIdentifierOptions
    {
        None = 0,
        Default = 1,
        DefaultCancel = 2
    }
}
