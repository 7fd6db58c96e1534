using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Wird ausgelöst, wenn ein ViewModel ein anderes ViewModel als Fenster, Dialog oder Popup anzeigen will.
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
    /// Auftrag an den Presenter, eine Aktion im UI-Thread auszuführen.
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
        /// Wird vom Presenter bei BeginInvokeInUI gesetzt.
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
    /// Art, wie eine View während einer Aktion überdeckt wird.
    /// </summary>
    public enum DisableOverlayMode
    {
        TransparentView,
        TransparentOverlay,
        TransparentWindow,
        BlackWindow
    }

    /// <summary>
    /// Wird beim Schließen einer View durch den Benutzer ausgelöst; Cancel verhindert das Schließen.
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
