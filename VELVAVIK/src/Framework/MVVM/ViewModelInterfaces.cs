namespace VELVAVIK.Framework.MVVM
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using VELVAVIK.Framework.WPF;

    /// <summary>
    /// Contract for a view model that never touches its view directly: it asks questions and
    /// requests UI work by raising events, which the view answers or carries out.
    /// </summary>
    public interface IViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Events

        /// <summary>
        /// This event gets raised if the ViewModel wants to know if it´s View is Visible
        /// </summary>
        event EventHandler<RequestValueEventArgs<bool>> RequestIsViewVisible;

        /// <summary>
        /// This event gets raised if the ViewModel wants to know if it´s View is in front
        /// </summary>
        event EventHandler<RequestValueEventArgs<bool>> RequestIsViewInFront;

        /// <summary>
        /// This event gets raised if the ViewModel wants to know if it´s View is active
        /// </summary>
        event EventHandler<RequestValueEventArgs<bool>> RequestIsWindowActive;

        /// <summary>
        /// This event gets raised if the ViewModel wants to know if his view is loaded
        /// </summary>
        event EventHandler<RequestValueEventArgs<bool>> RequestIsViewLoaded;

        /// <summary>
        /// This event gets raised when a another ViewModel wants to show a dialog or
        /// a window, adorner or popup and this ViewModel wants to be notified.
        /// </summary>
        event DialogOrWindowShowingEventHandler DialogOrWindowShowing;

        /// <summary>
        /// This event gets raised when the Window is closing
        /// </summary>
        event ClosingEventHandler WindowClosing;

        /// <summary>
        /// This event gets raised, if the object wants to put the focus to a GUI-element
        /// </summary>
        event EventHandler<FocusEventArgs> Focus;

        /// <summary>
        /// This event gets raised if the View should refresh the binding
        /// </summary>
        event EventHandler<RequestUpdateCurrentBindingEventArgs> RequestUpdateCurrentBinding;

        /// <summary>
        /// This event gets raised if an action should be invoked in the UI
        /// </summary>
        event EventHandler<InvokeInUIEventArgs> InvokeInUI;

        /// <summary>
        /// This event gets raised if an action should be invoked asynchronously in the UI
        /// </summary>
        event EventHandler<InvokeInUIEventArgs> BeginInvokeInUI;

        /// <summary>
        /// This event gets raised if the ViewModel wants to disable the view
        /// </summary>
        event EventHandler<TaskCompletionSource<bool>> DisableViewContent;

        /// <summary>
        /// This event gets raised if the View should show an overlay
        /// </summary>
        event EventHandler<ShowOverlayEventArgs> ShowDisableOverlayOnView;

        /// <summary>
        /// Raised, when a View is Showing
        /// </summary>
        event EventHandler Showing;

        /// <summary>
        /// Raised, when a View is Hiding
        /// </summary>
        event EventHandler Hiding;

        /// <summary>
        /// Raised, when a View is unloading
        /// </summary>
        event EventHandler Disposing;
        #endregion

        #region Properties

        /// <summary>
        /// Triggered, if the View is loaded
        /// </summary>
        DelegateCommand<bool> ViewLoadedCommand { get; }

        /// <summary>
        /// An command which should be set on Showing
        /// </summary>
        DelegateCommand ShowingCommand { get; }

        /// <summary>
        /// An command which should be set on Hiding
        /// </summary>
        DelegateCommand HidingCommand { get; }
        
        /// <summary>
        /// An command which should be set on Closing Event. Hooks on Windows.Close, Window-X and
        /// on a lost of focus.
        /// </summary>
        DelegateCommand<System.ComponentModel.CancelEventArgs> WindowClosingCommand { get; }

        /// <summary>
        /// An command which should be set on Closing Event. Basically hooks on Windows.Close and
        /// Window-X. (Not on a lost of focus)
        /// </summary>
        DelegateCommand<ViewClosingEventArgs> UserWindowClosingCommand { get; }

        /// <summary>
        /// Is the View is loaded
        /// </summary>
        bool IsViewLoaded { get; }

        /// <summary>
        /// Task, which gets completed if the View is loaded
        /// </summary>
        Task IsViewLoadedTask { get; }
        
        /// <summary>
        /// Returns the first parent-ViewModel which is visible. Null if no parent is found
        /// or if no parent is visible
        /// </summary>
        ViewModelBase VisibleParentViewModel { get; }

        /// <summary>
        /// Is the View visible?
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Is the View in Front
        /// VM should be hidden after Hiding, but IsViewInFront can already be true while showing.
        /// </summary>
        bool IsViewInFront { get; }

        /// <summary>
        /// Is the PopupWindow active?
        /// </summary>
        bool IsWindowActive { get; }

        /// <summary>
        /// Is this ViewModel shown as Dialog
        /// </summary>
        bool IsShownAsDialog { get; }

        /// <summary>
        /// Whether this view model, when shown as a dialog, keeps non-modal behavior instead of
        /// blocking its owner.
        /// </summary>
        bool SimulateNonModalDialog { get; }

        /// <summary>
        /// Gets whether a child ViewModel has forced non-modal dialog behavior.
        /// </summary>
        bool HasDialogBehavior { get; }
        #endregion

        /// <summary>
        /// Raisewindow closing
        /// </summary>
        void RaiseWindowClosing();

        /// <summary>
        /// Returns the extension registered for the interface type TInterface.
        /// </summary>
        TInterface GetViewModelExtension<TInterface>() where TInterface : IViewModelExtension;
        
        /// <summary>
        /// Returns every extension attached to this view model.
        /// </summary>
        IEnumerable<IViewModelExtension> GetViewModelExtensions();

        /// <summary>
        /// Returns the context stored for the type TViewModelContext.
        /// </summary>
        TViewModelContext GetContext<TViewModelContext>() where TViewModelContext : IViewModelContext;
        
        /// <summary>
        /// Stores the context under its type TViewModelContext, so GetContext with the same type
        /// argument can find it.
        /// </summary>
        void SetContext<TViewModelContext>(TViewModelContext context) where TViewModelContext : IViewModelContext;
        
        /// <summary>
        /// Moves focus as described by the argument; preventValidation asks that the focus change
        /// skip validation.
        /// </summary>
        void SetFocus(FocusArgument argument, bool preventValidation = false);

        /// <summary>
        /// Shows a message box with an OK button only; the icon is optional.
        /// </summary>
        void ShowOKMessageBox(string messageText, string caption, VELVAVIKSystemIcon icon = null);

        /// <summary>
        /// Returns the button the user chose from Yes and No.
        /// </summary>
        ButtonIdentifier ShowYesNoMessageBox(string messageText, string caption, VELVAVIKSystemIcon icon = null);

        /// <summary>
        /// Returns the button the user chose from Yes, No and Cancel.
        /// </summary>
        ButtonIdentifier ShowYesNoCancelMessageBox(string messageText, string caption, VELVAVIKSystemIcon icon = null);

        /// <summary>
        /// The buttons listed are the ones offered, and the return value is the one chosen.
        /// </summary>
        ButtonIdentifier ShowMessageBox(string messageText, string caption, params ButtonIdentifier[] buttons);

        /// <summary>
        /// Same as the overload without an icon, but shows the given icon.
        /// </summary>
        ButtonIdentifier ShowMessageBox(string messageText, string caption, VELVAVIKSystemIcon icon, params ButtonIdentifier[] buttons);

        /// <summary>
        /// T selects the view model used to show the message box; it must derive from ViewModelBase
        /// and implement IMessageBoxViewModel.
        /// </summary>
        ButtonIdentifier ShowMessageBox<T>(string messageText, string caption, params ButtonIdentifier[] buttons) where T : ViewModelBase, IMessageBoxViewModel;

        /// <summary>
        /// Same as the generic overload without an icon, but shows the given icon.
        /// </summary>
        ButtonIdentifier ShowMessageBox<T>(string messageText, string caption, VELVAVIKSystemIcon icon, params ButtonIdentifier[] buttons) where T : ViewModelBase, IMessageBoxViewModel;
    }

    /// <summary>
    /// Extended view model contract that adds showing child view models, running work on the UI
    /// thread and blocking the view.
    /// </summary>
    public interface IViewModelForVMX : IViewModel
    {
        /// <summary>
        /// Returns the extension that was passed in, so the call can be chained;
        /// preventAddingToTypeMapping leaves the extension out of the type mapping.
        /// </summary>
        TInterface AddViewModelExtension<TInterface>(TInterface viewModelExtension, bool preventAddingToTypeMapping = false) where TInterface : IViewModelExtension;

        #region Show methods
        
        /// <summary>
        /// Shows the ViewModel and its View as Popup.
        /// </summary>
        /// <param name="viewModelToShow">The ViewModel which should be shown.</param>
        void ShowAsPopup(ViewModelBase viewModelToShow, int? numberOfPopupOverlayHierarchies = null);

        /// <summary>
        /// Shows the ViewModel and its View as Dialog. Shows as Dialog only for Thin-Client Usage
        /// on Fat-Clients the window is shown, but this ViewModel is blocked.
        /// </summary>
        /// <param name="viewModelToShow">The ViewModel which should be shown.</param>
        bool? ShowAsDialog(ViewModelBase viewModelToShow, bool preventAutoDispose = false);

        /// <summary>
        /// Shows the ViewModel and its View as LocalDialog. Use this for showing a Dialog, which must be visible in current view.
        /// </summary>
        /// <param name="viewModelToShow">The ViewModel which should be shown.</param>
        Task ShowAsLocalDialog(ViewModelBase viewModelToShow, bool preventAutoDispose = false, bool useDispatcherLoopForLocalDialog = false, int? numberOfPopupOverlayHierarchies = null);


        /// <summary>
        /// Shows the ViewModel and its View as Window
        /// </summary>
        /// <param name="viewModelToShow">The ViewModel which should be shown.</param>
        void ShowAsWindow(ViewModelBase viewModelToShow);

        #endregion

        #region RequestUpdateOrApplyCurrentBinding

        /// <summary>
        /// Defaults to UpdateSource, which pushes the pending control value into the bound
        /// property.
        /// </summary>
        void RaiseRequestUpdateCurrentBinding(RequestUpdateCurrentBindingMode mode = RequestUpdateCurrentBindingMode.UpdateSource);

        /// <summary>Delegates the Action to the Window</summary>
        /// <param name="action">The actions.</param>
        /// <param name="priority">The priority.</param>
        void InvokeInUI(Action action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Send, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting = null);

        /// <summary>
        /// Overload for async work, which returns a task for the work started on the UI.
        /// </summary>
        Task InvokeInUI(Func<Task> action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Send, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting = null);

        /// <summary>
        /// Defaults to Normal priority, while InvokeInUI defaults to Send; the returned
        /// DispatcherOperation lets the caller wait for or abort the call.
        /// </summary>
        System.Windows.Threading.DispatcherOperation BeginInvokeInUI(Action action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Normal, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting = null, bool onlyIfInBackground = false);

        /// <summary>
        /// Ruft die übergebene Action auf wenn die View loaded und initlialisiert ist. Hier können überschriebenen Methoden
        /// des ViewModels angedockt werden.
        /// </summary>
        /// <param name="action"></param>
        void InvokeOnViewLoadedAndInitialized(Action action);

        /// <summary>
        /// Keeps the view disabled while the action runs.
        /// </summary>
        void DisableView(Action action);

        /// <summary>
        /// The async overload keeps the view disabled until the returned task completes.
        /// </summary>
        Task DisableView(Func<Task> action);

        /// <summary>
        /// Shows an overlay on the view while the action runs; the mode defaults to
        /// TransparentView.
        /// </summary>
        void ShowDisableOverlay(Action action, DisableOverlayMode mode = DisableOverlayMode.TransparentView);

        /// <summary>
        /// The async overload keeps the overlay shown until the returned task completes.
        /// </summary>
        Task ShowDisableOverlay(Func<Task> action, DisableOverlayMode mode = DisableOverlayMode.TransparentView);
        #endregion

    }
}
