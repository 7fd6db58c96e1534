/*
 * An abstract base view model that never touches its view directly and reaches it only through
 * events. The view side subscribes to the explicit IViewModel events and answers pull requests
 * such as IsVisible or IsViewLoaded by writing into the event args. It also performs the actual
 * work for UI-thread dispatch, focus, disabling, overlays and dialog or window display. Lifecycle
 * commands bound by the view lead to private handlers that raise the public Showing and Hiding
 * events and then call empty virtual hooks that subclasses override. Actions requested before the
 * view is loaded wait in a list until ViewLoadedCommand runs, and the first load also completes
 * IsViewLoadedTask. Extensions and contexts are kept per type, and Dispose tears down IDisposable
 * extensions and the child ViewModelStore before marking the instance so it can no longer be
 * shown.
 */
using VELVAVIK.Framework.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Die Basisklasse für alle Ansichtsmodelle.
    /// </summary>
    public abstract class ViewModelBase : ObservableObject, IViewModel, IViewModelForVMX
    {
        /// <summary>
        /// Set only as the last step of Dispose; OnShowingIntern throws once this is true, so a
        /// disposed instance cannot be shown again.
        /// </summary>
        bool _isDisposed;

        /// <summary>
        /// Starts true and is cleared only by a Background-priority dispatch queued in
        /// OnHidingIntern, so OnShowing receives true until the first hide has actually been
        /// processed by the dispatcher.
        /// </summary>
        bool _isFirstShowing = true;

        ViewModelBase _visibleParentViewModel;

        /// <summary>
        /// Contexts are keyed by the generic type argument used in GetContext or SetContext, not by
        /// the runtime type of the stored object.
        /// </summary>
        IDictionary<Type, IViewModelContext> _viewModelContextStore = new Dictionary<Type, IViewModelContext>();

        /// <summary>
        /// Holds extensions keyed by their generic interface type; because Dictionary.Add is used,
        /// registering a second extension under the same interface type throws ArgumentException.
        /// </summary>
        IDictionary<Type, IViewModelExtension> _viewModelExtensionStore = new Dictionary<Type, IViewModelExtension>();

        /// <summary>
        /// Holds every extension in the order it was added, including those kept out of the type
        /// mapping; Dispose walks this list rather than the dictionary.
        /// </summary>
        IList<IViewModelExtension> _viewModelExtensionsList = new List<IViewModelExtension>();

        ViewModelStore _viewModelStore = new ViewModelStore();

        /// <summary>
        /// Filled by InvokeOnViewLoadedAndInitialized while the view is not loaded, and drained and
        /// cleared by RunOnViewLoadedAndInitializedActionList after each ViewLoadedCommand.
        /// </summary>
        IList<Action> _viewLoadedAndInitializedActionList = new List<Action>();

        /// <summary>
        /// Completed with true on the first load only; TaskCompletionSource.SetResult throws if
        /// called twice, so the view must pass isFirstViewLoaded = true at most once.
        /// </summary>
        TaskCompletionSource<bool> _isViewLoadedTaskCompletionSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// The bool parameter is isFirstViewLoaded and is forwarded to OnViewLoaded and used to
        /// decide whether IsViewLoadedTask completes.
        /// </summary>
        public DelegateCommand<bool> ViewLoadedCommand { get; }

        public DelegateCommand ShowingCommand { get; }

        public DelegateCommand HidingCommand { get; }

        /// <summary>
        /// The same CancelEventArgs instance reaches OnWindowClosing, so an override that sets
        /// Cancel changes the object the command's caller holds.
        /// </summary>
        public DelegateCommand<System.ComponentModel.CancelEventArgs> WindowClosingCommand { get; }

        public DelegateCommand<ViewClosingEventArgs> UserWindowClosingCommand { get; }

        #region Constructor

        /// <summary>
        /// Each command is created once here and exposed through a getter-only property, so
        /// bindings always see the same instances; each command only forwards to a private handler.
        /// </summary>
        protected ViewModelBase()
        {
            ViewLoadedCommand = new DelegateCommand<bool>(OnViewLoadedIntern);

            ShowingCommand = new DelegateCommand(OnShowingIntern);

            HidingCommand = new DelegateCommand(OnHidingIntern);

            WindowClosingCommand = new DelegateCommand<System.ComponentModel.CancelEventArgs>(WindowClosingCommandHandler);

            UserWindowClosingCommand = new DelegateCommand<ViewClosingEventArgs>(UserWindowClosingCommandHandler);
        }

        #endregion Constructor

        #region IViewModel

        /// <summary>
        /// Assigning the instance itself is ignored, yet PropertyChanged is still raised, so
        /// listeners are notified even when nothing was stored or the value did not change.
        /// </summary>
        public ViewModelBase VisibleParentViewModel
        { 
            get
            {
                return _visibleParentViewModel;
            }
            set
            {
                if (value != this)
                {
                    _visibleParentViewModel = value;
                }

                RaisePropertyChanged(nameof(VisibleParentViewModel));
            }
        }

        /// <summary>
        /// Showing and Hiding are raised before the matching virtual hooks OnShowing and OnHiding
        /// run.
        /// </summary>
        public event EventHandler Showing;

        public event EventHandler Hiding;

        /// <summary>
        /// Raised from OnDisposing at the start of Dispose, while extensions and the child store
        /// are not yet disposed.
        /// </summary>
        public event EventHandler Disposing;

        /// <summary>
        /// These IViewModel events are implemented explicitly with private backing delegates, so
        /// only code holding the IViewModel interface can subscribe, while this class can test the
        /// delegate for null and invoke it directly.
        /// </summary>
        event EventHandler<RequestValueEventArgs<bool>> IViewModel.RequestIsViewVisible
        {
            add { _requestIsViewVisibleEvent += value; }
            remove { _requestIsViewVisibleEvent -= value; }
        }
        EventHandler<RequestValueEventArgs<bool>> _requestIsViewVisibleEvent;

        event EventHandler<RequestValueEventArgs<bool>> IViewModel.RequestIsViewInFront
        {
            add { _requestIsViewInFrontEvent += value; }
            remove { _requestIsViewInFrontEvent -= value; }
        }
        EventHandler<RequestValueEventArgs<bool>> _requestIsViewInFrontEvent;

        event EventHandler<RequestValueEventArgs<bool>> IViewModel.RequestIsWindowActive
        {
            add { _requestIsWindowActiveEvent += value; }
            remove { _requestIsWindowActiveEvent -= value; }
        }
        EventHandler<RequestValueEventArgs<bool>> _requestIsWindowActiveEvent;

        event EventHandler<RequestValueEventArgs<bool>> IViewModel.RequestIsViewLoaded
        {
            add { _requestIsViewLoadedEvent += value; }
            remove { _requestIsViewLoadedEvent -= value; }
        }
        EventHandler<RequestValueEventArgs<bool>> _requestIsViewLoadedEvent;

        /// <summary>
        /// Raised by RaiseDialogOrWindowShowing; ShowAsDialog reads DialogResult and
        /// ShowAsLocalDialog awaits LocalDialogTask from the args as soon as this event returns.
        /// </summary>
        event DialogOrWindowShowingEventHandler IViewModel.DialogOrWindowShowing
        {
            add { _dialogOrWindowShowingEvent += value; }
            remove { _dialogOrWindowShowingEvent -= value; }
        }
        DialogOrWindowShowingEventHandler _dialogOrWindowShowingEvent;

        /// <summary>
        /// Invoked without arguments from RaiseWindowClosing.
        /// </summary>
        event ClosingEventHandler IViewModel.WindowClosing
        {
            add { _windowClosingEvent += value; }
            remove { _windowClosingEvent -= value; }
        }
        ClosingEventHandler _windowClosingEvent;

        event EventHandler<FocusEventArgs> IViewModel.Focus
        {
            add { _focusEvent += value; }
            remove { _focusEvent -= value; }
        }
        EventHandler<FocusEventArgs> _focusEvent;

        event EventHandler<RequestUpdateCurrentBindingEventArgs> IViewModel.RequestUpdateCurrentBinding
        {
            add { _requestUpdateCurrentBindingEvent += value; }
            remove { _requestUpdateCurrentBindingEvent -= value; }
        }
        EventHandler<RequestUpdateCurrentBindingEventArgs> _requestUpdateCurrentBindingEvent;

        /// <summary>
        /// When a handler is attached it replaces the fallback to Application.Current.Dispatcher in
        /// the synchronous InvokeInUI.
        /// </summary>
        event EventHandler<InvokeInUIEventArgs> IViewModel.InvokeInUI
        {
            add { _invokeInUIEvent += value; }
            remove { _invokeInUIEvent -= value; }
        }
        EventHandler<InvokeInUIEventArgs> _invokeInUIEvent;

        event EventHandler<InvokeInUIEventArgs> IViewModel.BeginInvokeInUI
        {
            add { _beginInvokeInUIEvent += value; }
            remove { _beginInvokeInUIEvent -= value; }
        }
        EventHandler<InvokeInUIEventArgs> _beginInvokeInUIEvent;

        /// <summary>
        /// The handler receives a completion source that DisableView completes with true once the
        /// wrapped action has finished or failed.
        /// </summary>
        event EventHandler<TaskCompletionSource<bool>> IViewModel.DisableViewContent
        {
            add { _disableViewContent += value; }
            remove { _disableViewContent -= value; }
        }
        EventHandler<TaskCompletionSource<bool>> _disableViewContent;

        event EventHandler<ShowOverlayEventArgs> IViewModel.ShowDisableOverlayOnView
        {
            add { _showDisableOverlayOnView += value; }
            remove { _showDisableOverlayOnView -= value; }
        }
        EventHandler<ShowOverlayEventArgs> _showDisableOverlayOnView;
        #endregion IViewModel

        #region Public Properties

        /// <summary>
        /// Read from MVVMApplication.ViewDependencyManager on every access, so a change there
        /// applies to the next message box without caching here.
        /// </summary>
        public Type DefaultMessageBoxViewModelType
        {
            get
            {
                return MVVMApplication.ViewDependencyManager.DefaultMessageBoxViewModelType;
            }
        }

        public ViewModelStore ViewModelStore
        {
            get { return _viewModelStore; }
        }

        /// <summary>
        /// Pull model: the args start at false and a subscriber writes Value; with several
        /// subscribers all share one args object, so the last writer wins. With no subscriber the
        /// answer is false.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (_requestIsViewVisibleEvent != null)
                {
                    var args = new RequestValueEventArgs<bool>(false);
                    _requestIsViewVisibleEvent(this, args);
                    return args.Value;
                }
                else // Falls kein ViewContent von außen zuweisen, dann nie sichtbar!!
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same request pattern as IsVisible: false unless a subscriber sets the value on the
        /// shared args.
        /// </summary>
        public bool IsViewInFront
        {
            get
            {
                if (_requestIsViewInFrontEvent != null)
                {
                    var args = new RequestValueEventArgs<bool>(false);
                    _requestIsViewInFrontEvent(this, args);
                    return args.Value;
                }
                else // Falls kein ViewContent von außen zuweisen, dann nie sichtbar!!
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same request pattern; with no subscriber the window is reported as never active.
        /// </summary>
        public bool IsWindowActive
        {
            get
            {
                if (_requestIsWindowActiveEvent != null)
                {
                    var args = new RequestValueEventArgs<bool>(false);
                    _requestIsWindowActiveEvent(this, args);
                    return args.Value;
                }
                else // Falls kein ViewContent von außen zuweisen, dann ist das Fenster nie aktiv!!
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Asked by InvokeOnViewLoadedAndInitialized to decide between running an action now or
        /// queueing it.
        /// </summary>
        public bool IsViewLoaded
        {
            get
            {
                if (_requestIsViewLoadedEvent != null)
                {
                    var args = new RequestValueEventArgs<bool>(false);
                    _requestIsViewLoadedEvent(this, args);
                    return args.Value;
                }
                else // Falls kein ViewContent von außen zuweisen, dann ist die View nie geladen!!
                {
                    return false;
                }
            }
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        /// <summary>
        /// Completes only after the first ViewLoadedCommand with isFirstViewLoaded true; nothing in
        /// this class faults or cancels it, so awaiting it before the view ever loads waits
        /// indefinitely.
        /// </summary>
        public Task IsViewLoadedTask
        {
            get
            {
                return _isViewLoadedTaskCompletionSource.Task;
            }
        }
        #endregion Public Properties

        #region Workaround Non-Modaler-Dialog

        /// <summary>
        /// HasDialogBehavior depends on both this and IsShownAsDialog, so all three names are
        /// raised on any change. Example: IsShownAsDialog = true and this set to true makes
        /// HasDialogBehavior false.
        /// </summary>
        public bool SimulateNonModalDialog
        {
            get
            {
                return _simulateNonModalDialog;
            }
            set
            {
                if (_simulateNonModalDialog != value)
                {
                    _simulateNonModalDialog = value;
                    RaisePropertyChanged(nameof(SimulateNonModalDialog));
                    RaisePropertyChanged(nameof(IsShownAsDialog));
                    RaisePropertyChanged(nameof(HasDialogBehavior));

                    OnSimulateNonModalDialogChanged();
                    OnHasDialogBehaviorChanged();
                }
            }
        }
        private bool _simulateNonModalDialog;

        /// <summary>
        /// Set to true by ShowAsDialog and ShowAsLocalDialog before the show event is raised and
        /// back to false after it ends.
        /// </summary>
        public bool IsShownAsDialog
        {
            get
            {
                return _isShownAsDialog;
            }
            set
            {
                if (_isShownAsDialog != value)
                {
                    _isShownAsDialog = value;
                    RaisePropertyChanged(nameof(SimulateNonModalDialog));
                    RaisePropertyChanged(nameof(IsShownAsDialog));
                    RaisePropertyChanged(nameof(HasDialogBehavior));

                    OnIsShownAsDialogChanged();
                    OnHasDialogBehaviorChanged();
                }
            }
        }
        private bool _isShownAsDialog;

        /// <summary>
        /// True only for a real modal dialog: shown as dialog and not simulating a non-modal one.
        /// </summary>
        public bool HasDialogBehavior
        {
            get { return IsShownAsDialog && !SimulateNonModalDialog; }
        }
        #endregion Workaround Non-Modaler-Dialog

        #region Event Handling
        /// <summary>
        /// Both closing handlers only forward their args to the virtual hooks, so subclasses react
        /// by overriding OnWindowClosing or OnUserViewClosing.
        /// </summary>
        private void WindowClosingCommandHandler(System.ComponentModel.CancelEventArgs args)
        {
            OnWindowClosing(args);
        }

        private void UserWindowClosingCommandHandler(ViewClosingEventArgs args)
        {
            OnUserViewClosing(args);
        }
        #endregion Event Handling

        #region Protected Methoden

        /// <summary>
        /// Explicit IViewModelForVMX members here and below only forward to the protected methods
        /// of the same name, giving extensions access without making these methods public.
        /// </summary>
        void IViewModelForVMX.InvokeInUI(System.Action action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Send, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting = null)
        {
            InvokeInUI(action, priority, ignoreWindowsMessagesWhileExecuting);
        }

        Task IViewModelForVMX.InvokeInUI(Func<Task> action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Send, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting = null)
        {
            return InvokeInUI(action, priority, ignoreWindowsMessagesWhileExecuting);
        }

        /// <summary>
        /// Bridges an async delegate through the synchronous InvokeInUI. A completion source acts as
        /// a completion signal that is set after the delegate's task finishes. If the delegate
        /// throws, the exception is set on it, so this await ends with that exception.
        /// </summary>
        protected async Task InvokeInUI(Func<Task> action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Send, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting = null)
        {
            // RunContinuationsAsynchronously keeps SetResult from running the awaiting
            // continuation inline inside the dispatched lambda.
            var finishedTask = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

            // The async lambda becomes an async void Action, so the synchronous InvokeInUI returns
            // at its first await; the completion source is the only signal of real completion, and
            // the catch moves any exception onto it instead of leaving it in the async void body.
            InvokeInUI(new Action(async () =>
            {
                try
                {
                    // ConfigureAwait(false) means SetResult or SetException may run off the UI
                    // thread after the delegate's own work.
                    await action().ConfigureAwait(false);

                    finishedTask.SetResult(null);
                }
                catch (Exception ex)
                {
                    finishedTask.SetException(ex);
                }
            }), priority, ignoreWindowsMessagesWhileExecuting);

            await finishedTask.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// With a handler attached, dispatch is left entirely to it; otherwise Dispatcher.Invoke
        /// runs the action at the given priority and blocks until it returns. The
        /// ignoreWindowsMessagesWhileExecuting argument reaches only the handler path.
        /// </summary>
        protected void InvokeInUI(System.Action action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Send, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting = null)
        {
            if (_invokeInUIEvent != null)
            {
                _invokeInUIEvent(this, new InvokeInUIEventArgs(action, priority, ignoreWindowsMessagesWhileExecuting));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action, priority);
            }
        }

        DispatcherOperation IViewModelForVMX.BeginInvokeInUI(System.Action action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Normal, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting = null, bool onlyIfInBackground = false)
        {
            return BeginInvokeInUI(action, priority, ignoreWindowsMessagesWhileExecuting, onlyIfInBackground);
        }

        /// <summary>
        /// Three paths: with onlyIfInBackground set and the caller already on the UI thread, the
        /// action runs inline and null is returned; otherwise a handler's
        /// BeginInvokeDispatcherOperation is returned; otherwise Dispatcher.BeginInvoke is used.
        /// Callers must therefore accept a null operation.
        /// </summary>
        protected DispatcherOperation BeginInvokeInUI(System.Action action, System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Normal, IgnoreWindowsMessageHandler ignoreWindowsMessagesWhileExecuting = null, bool onlyIfInBackground = false)
        {
            if (onlyIfInBackground && Application.Current.Dispatcher.CheckAccess())
            {
                action();
                return null;
            }
            else if (_beginInvokeInUIEvent != null)
            {
                var args = new InvokeInUIEventArgs(action, priority, ignoreWindowsMessagesWhileExecuting);
                _beginInvokeInUIEvent(this, args);
                return args.BeginInvokeDispatcherOperation;
            }
            else
            {
                return Application.Current.Dispatcher.BeginInvoke(action, priority);
            }
        }

        void IViewModelForVMX.InvokeOnViewLoadedAndInitialized(System.Action action)
        {
            InvokeOnViewLoadedAndInitialized(action);
        }

        /// <summary>
        /// The loaded check and the list update run inside InvokeInUI, so both happen on the UI
        /// thread. If the view is loaded the action runs at once; otherwise it waits for the next
        /// ViewLoadedCommand.
        /// </summary>
        protected virtual void InvokeOnViewLoadedAndInitialized(System.Action action)
        {
            InvokeInUI(() =>
            {
                if (IsViewLoaded)
                {
                    action();
                }
                else
                {

                    _viewLoadedAndInitializedActionList.Add(action);

                }
            });
        }
        #endregion Protected Methoden

        #region Private Methoden

        /// <summary>
        /// Order matters: the hook runs first so queued actions see state set in OnViewLoaded, and
        /// IsViewLoadedTask is released only after the queued actions have run.
        /// </summary>
        private void OnViewLoadedIntern(bool isFirstViewLoaded)
        {
            OnViewLoaded(isFirstViewLoaded);

            RunOnViewLoadedAndInitializedActionList();

            if (isFirstViewLoaded)
            {
                _isViewLoadedTaskCompletionSource.SetResult(true);
            }
        }

        /// <summary>
        /// Runs the queued actions in insertion order and clears the list afterwards; if one
        /// throws, the loop stops before Clear and the list keeps every entry, including those that
        /// already ran.
        /// </summary>
        internal virtual void RunOnViewLoadedAndInitializedActionList()
        {
            foreach (var action in _viewLoadedAndInitializedActionList)
            {
                action();
            }

            _viewLoadedAndInitializedActionList.Clear();
        }

        /// <summary>
        /// Rejects showing after Dispose, then raises Showing before calling OnShowing with the
        /// current first-showing flag.
        /// </summary>
        private void OnShowingIntern()
        {
            if (_isDisposed == true)
            {
                throw new InvalidOperationException("Bei dem " + GetType().Name + " wurde bereits Dispose aufgerufen und kann daher nicht mehr angezeigt werden!");
            }

            Showing?.Invoke(this, EventArgs.Empty);

            OnShowing(_isFirstShowing);
        }

        /// <summary>
        /// Clearing the flag at Background priority lets higher-priority work queued earlier run
        /// first. Example: a hide followed by a show in the same dispatcher pass gives the show
        /// firstShowing = true again.
        /// </summary>
        private void OnHidingIntern()
        {
            BeginInvokeInUI(() => { _isFirstShowing = false; }, priority: System.Windows.Threading.DispatcherPriority.Background);

            Hiding?.Invoke(this, EventArgs.Empty);

            OnHiding();
        }

        /// <summary>
        /// Overrides must call the base method or the Disposing event is never raised.
        /// </summary>
        protected virtual void OnDisposing()
        {
            Disposing?.Invoke(this, EventArgs.Empty);
        }
        #endregion Private Methoden

        #region Schutzbedürftige Methoden


        /// <summary>
        /// Acts only on the first load: it requests focus on the first control when the view is the
        /// active window, without suppressing validation.
        /// </summary>
        protected internal virtual void OnSetFocusAfterViewLoadedAndInitialized(bool isFirstViewLoaded)
        {
            if (isFirstViewLoaded == true)
            {
                SetFocus(FocusArgument.FirstControl_IfViewIsActiveWindow, false);
            }
        }
        #endregion Schutzbedürftige Methoden

        #region VMX Extensions



        /// <summary>
        /// Empty hook called before the queued view-loaded actions run, with the flag passed into
        /// ViewLoadedCommand.
        /// </summary>
        protected virtual void OnViewLoaded(bool isFirstViewLoaded)
        {
            /* Nothing to do here */
        }

        /// <summary>
        /// firstShowing comes from _isFirstShowing, which stays true until the first hide has been
        /// processed.
        /// </summary>
        protected virtual void OnShowing(bool firstShowing)
        {
            /* Nothing to do here */
        }

        protected virtual void OnHiding()
        {
            /* Nothing to do here */
        }

        /// <summary>
        /// Receives the CancelEventArgs given to WindowClosingCommand unchanged.
        /// </summary>
        protected virtual void OnWindowClosing(System.ComponentModel.CancelEventArgs args)
        {
            /* Nothing to do here */
        }

        protected virtual void OnUserViewClosing(ViewClosingEventArgs args)
        {
            /* Nothing to do here */
        }

        /// <summary>
        /// Does nothing without a subscriber; the default mode UpdateSource asks the view to push
        /// the focused control's pending value into its binding source.
        /// </summary>
        protected void RaiseRequestUpdateCurrentBinding(RequestUpdateCurrentBindingMode mode = RequestUpdateCurrentBindingMode.UpdateSource)
        {
            if (_requestUpdateCurrentBindingEvent != null)
            {
                _requestUpdateCurrentBindingEvent(this, new RequestUpdateCurrentBindingEventArgs(mode));
            }
        }

        void IViewModelForVMX.RaiseRequestUpdateCurrentBinding(RequestUpdateCurrentBindingMode mode)
        {
            RaiseRequestUpdateCurrentBinding(mode);
        }

        #region Deaktivierte Oberfläche

        void IViewModelForVMX.DisableView(System.Action action)
        {
            DisableView(action);
        }

        /// <summary>
        /// The completion source is completed in finally, so the view side is signalled even if the
        /// handler or the action throws. The handler is raised inside the try for the same reason.
        /// </summary>
        protected void DisableView(System.Action action)
        {
            var disableViewCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                _disableViewContent?.Invoke(this, disableViewCompletionSource);

                action();
            }
            finally
            {
                disableViewCompletionSource.SetResult(true);
            }
        }

        Task IViewModelForVMX.DisableView(Func<Task> action)
        {
            return DisableView(action);
        }

        /// <summary>
        /// Same as the synchronous version, but the completion source is completed only after the
        /// awaited task has finished or faulted.
        /// </summary>
        protected async Task DisableView(Func<Task> action)
        {
            var disableViewCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                _disableViewContent?.Invoke(this, disableViewCompletionSource);

                await action();
            }
            finally
            {
                disableViewCompletionSource.SetResult(true);
            }
        }
        #endregion Deaktivierte Oberfläche

        #region Transparentes Overlay

        void IViewModelForVMX.ShowDisableOverlay(Action action, DisableOverlayMode mode = DisableOverlayMode.TransparentView)
        {
            ShowDisableOverlay(action, mode);
        }

        /// <summary>
        /// Same pattern as DisableView, with the overlay mode carried in the args; the default mode
        /// is TransparentView.
        /// </summary>
        protected void ShowDisableOverlay(Action action, DisableOverlayMode mode = DisableOverlayMode.TransparentView)
        {
            var showDisableOverlayOnViewCompletionSource = new ShowOverlayEventArgs(mode, new TaskCompletionSource<bool>());

            try
            {
                _showDisableOverlayOnView?.Invoke(this, showDisableOverlayOnViewCompletionSource);

                action();
            }
            finally
            {
                showDisableOverlayOnViewCompletionSource.TaskCompletionSource.SetResult(true);
            }
        }


        Task IViewModelForVMX.ShowDisableOverlay(Func<Task> action, DisableOverlayMode mode = DisableOverlayMode.TransparentView)
        {
            return ShowDisableOverlay(action, mode);
        }

        /// <summary>
        /// The overlay stays up for the whole awaited task, and finally signals its end even on
        /// failure.
        /// </summary>
        protected async Task ShowDisableOverlay(Func<Task> action, DisableOverlayMode mode = DisableOverlayMode.TransparentView)
        {
            var showDisableOverlayOnViewCompletionSource = new ShowOverlayEventArgs(mode, new TaskCompletionSource<bool>());

            try
            {
                _showDisableOverlayOnView?.Invoke(this, showDisableOverlayOnViewCompletionSource);

                await action();
            }
            finally
            {
                showDisableOverlayOnViewCompletionSource.TaskCompletionSource.SetResult(true);
            }
        }
        #endregion Transparentes Overlay

        #region Workaround Non-Modaler-Dialog

        /// <summary>
        /// Called after the PropertyChanged notifications for the new value have been raised.
        /// </summary>
        protected virtual void OnSimulateNonModalDialogChanged()
        {
            /* Nothing to do here */
        }

        protected virtual void OnIsShownAsDialogChanged()
        {
            /* Nothing to do here */
        }

        /// <summary>
        /// Called on every change of SimulateNonModalDialog or IsShownAsDialog, even when
        /// HasDialogBehavior keeps its value. Example: with IsShownAsDialog false, toggling
        /// SimulateNonModalDialog leaves HasDialogBehavior false but still fires this hook.
        /// </summary>
        protected virtual void OnHasDialogBehaviorChanged()
        {
            /* Nothing to do here */
        }
        #endregion Workaround Non-Modaler-Dialog

        public void RaiseWindowClosing()
        {
            _windowClosingEvent?.Invoke();
        }

        /// <summary>
        /// A null hierarchy count is passed through unchanged for the handler to interpret.
        /// </summary>
        protected void ShowAsPopup(ViewModelBase viewModelToShow, int? numberOfPopupOverlayHierarchies = null)
        {
            var args = new DialogOrWindowShowingEventArgs(ShowStyle.Popup, viewModelToShow);
            args.NumberOfPopupOverlayHierarchies = numberOfPopupOverlayHierarchies;
            RaiseDialogOrWindowShowing(args);
        }

        void IViewModelForVMX.ShowAsPopup(ViewModelBase viewModelToShow, int? numberOfPopupOverlayHierarchies)
        {
            ShowAsPopup(viewModelToShow, numberOfPopupOverlayHierarchies);
        }

        /// <summary>
        /// error: true makes any call to ShowAsAdorner a compile-time error.
        /// </summary>
        [Obsolete("ShowAsAdorner wird momentan nicht unterstützt, bitte ShowAsPopup verwendet!", error: true)]
        protected void ShowAsAdorner(ViewModelBase viewModelToShow, int numberOfPopupOverlayHierarchies = 0)
        {
            var args = new DialogOrWindowShowingEventArgs(ShowStyle.Adorner, viewModelToShow);
            args.NumberOfPopupOverlayHierarchies = numberOfPopupOverlayHierarchies;
            RaiseDialogOrWindowShowing(args);
        }

        /// <summary>
        /// The result is read as soon as the event returns, so the handler must set DialogResult
        /// before returning. Unless preventAutoDispose is set, the shown view model is disposed
        /// afterwards; if the handler throws, IsShownAsDialog stays true and nothing is disposed.
        /// </summary>
        protected bool? ShowAsDialog(ViewModelBase viewModelToShow, bool preventAutoDispose = false)
        {
            var args = new DialogOrWindowShowingEventArgs(ShowStyle.Dialog, viewModelToShow);

            viewModelToShow.IsShownAsDialog = true;

            RaiseDialogOrWindowShowing(args);

            viewModelToShow.IsShownAsDialog = false;

            if (!preventAutoDispose)
            {
                viewModelToShow.Dispose();
            }

            return args.DialogResult;
        }

        bool? IViewModelForVMX.ShowAsDialog(ViewModelBase viewModelToShow, bool preventAutoDispose)
        {
            return ShowAsDialog(viewModelToShow, preventAutoDispose);
        }

        /// <summary>
        /// Unlike ShowAsDialog, this waits on LocalDialogTask set by the handler.
        /// </summary>
        protected async Task ShowAsLocalDialog(ViewModelBase viewModelToShow, bool preventAutoDispose = false, bool useDispatcherLoopForLocalDialog = false, int? numberOfPopupOverlayHierarchies = null)
        {
            // The hierarchy count and the dispatcher-loop flag are only carried in the args for
            // the handler; this method returns no result.
            var args = new DialogOrWindowShowingEventArgs(ShowStyle.LocalDialog, viewModelToShow);
            args.NumberOfPopupOverlayHierarchies = numberOfPopupOverlayHierarchies;
            args.UseDispatcherLoopForLocalDialog = useDispatcherLoopForLocalDialog;

            viewModelToShow.IsShownAsDialog = true;

            RaiseDialogOrWindowShowing(args);

            // Cleanup waits for the LocalDialogTask the handler placed on the args rather than for
            // the event call to return.
            await args.LocalDialogTask;

            viewModelToShow.IsShownAsDialog = false;

            if (!preventAutoDispose)
            {
                viewModelToShow.Dispose();
            }
        }

        Task IViewModelForVMX.ShowAsLocalDialog(ViewModelBase viewModelToShow, bool preventAutoDispose, bool useDispatcherLoopForLocalDialog, int? numberOfPopupOverlayHierarchies)
        {
            return ShowAsLocalDialog(viewModelToShow, preventAutoDispose, useDispatcherLoopForLocalDialog, numberOfPopupOverlayHierarchies);
        }

        /// <summary>
        /// Unlike the dialog methods, this neither sets IsShownAsDialog nor disposes the shown view
        /// model, so the caller keeps ownership of its lifetime.
        /// </summary>
        protected void ShowAsWindow(ViewModelBase viewModelToShow)
        {
            var args = new DialogOrWindowShowingEventArgs(ShowStyle.Window, viewModelToShow);

            RaiseDialogOrWindowShowing(args);
        }

        void IViewModelForVMX.ShowAsWindow(ViewModelBase viewModelToShow)
        {
            ShowAsWindow(viewModelToShow);
        }

        /// <summary>
        /// The type must have a public parameterless constructor and derive from ViewModelBase, or
        /// creation or the cast throws. The original buttons array is left unchanged.
        /// </summary>
        private ButtonIdentifier ShowMessageBoxIntern(Type messageBoxViewModelType, string messageText, string caption, VELVAVIKSystemIcon icon, ButtonIdentifier defaultButton, ButtonIdentifier defaultCancelButton, params ButtonIdentifier[] buttons)
        {
            var viewModel = (ViewModelBase)Activator.CreateInstance(messageBoxViewModelType);

            var messageBoxViewModel = viewModel as IMessageBoxViewModel;

            var buttonsList = buttons.ToList();

            // Swaps the first matching button for its default-marked copy in the same position.
            // Example: [Yes, No] with defaultButton No: IndexOf gives 1, Insert makes [Yes, No*,
            // No], RemoveAt(2) leaves [Yes, No*]. A default button not in the array is ignored.
            if (defaultButton != null && buttons.Contains(defaultButton))
            {
                int index = buttonsList.IndexOf(defaultButton);

                buttonsList.Insert(index, defaultButton.WithDefault(ButtonIdentifierOptions.Default));
                buttonsList.RemoveAt(index + 1);
            }

            if (defaultCancelButton != null && buttons.Contains(defaultCancelButton))
            {
                int index = buttonsList.IndexOf(defaultCancelButton);

                buttonsList.Insert(index, defaultCancelButton.WithDefault(ButtonIdentifierOptions.DefaultCancel));
                buttonsList.RemoveAt(index + 1);
            }

            messageBoxViewModel.SetEnvironment(messageText, caption, icon, buttonsList.ToArray());

            // ShowAsDialog disposes the message box view model before GetResult is read, so the
            // result must remain available after Dispose.
            ShowAsDialog(viewModel, preventAutoDispose: false);

            return messageBoxViewModel.GetResult();
        }

        /// <summary>
        /// Resolves to the overload with an icon and the default message box type; the clicked
        /// button is discarded.
        /// </summary>
        public void ShowOKMessageBox(string messageText, string caption, VELVAVIKSystemIcon icon = null)
        {
            ShowMessageBox(
                messageText: messageText,
                caption: caption,
                icon: icon,
                buttons: new[]
                {
                    ButtonIdentifier.Ok_Default_DefaultCancel
                });
        }

        /// <summary>
        /// Yes carries the default marking; the choice is returned as the ButtonIdentifier taken
        /// from the message box view model.
        /// </summary>
        public ButtonIdentifier ShowYesNoMessageBox(string messageText, string caption, VELVAVIKSystemIcon icon = null)
        {
            return ShowMessageBox(
                messageBoxViewModelType: DefaultMessageBoxViewModelType,
                messageText: messageText,
                caption: caption,
                icon: icon,
                buttons: new[]
                {
                    ButtonIdentifier.Yes_Default,
                    ButtonIdentifier.No
                });
        }

        public ButtonIdentifier ShowYesNoCancelMessageBox(string messageText, string caption, VELVAVIKSystemIcon icon = null)
        {
            return ShowMessageBox(
                messageBoxViewModelType: DefaultMessageBoxViewModelType,
                messageText: messageText,
                caption: caption,
                icon: icon,
                buttons: new[]
                {
                    ButtonIdentifier.Yes_Default,
                    ButtonIdentifier.No,
                    ButtonIdentifier.Cancel_DefaultCancel
                });
        }

        /// <summary>
        /// Uses the default message box type and no icon.
        /// </summary>
        public ButtonIdentifier ShowMessageBox(string messageText, string caption, params ButtonIdentifier[] buttons)
        {
            return ShowMessageBox(
                messageBoxViewModelType: DefaultMessageBoxViewModelType,
                messageText: messageText,
                caption: caption,
                icon: null,
                buttons: buttons);
        }

        public ButtonIdentifier ShowMessageBox(string messageText, string caption, VELVAVIKSystemIcon icon, params ButtonIdentifier[] buttons)
        {
            return ShowMessageBox(
                messageBoxViewModelType: DefaultMessageBoxViewModelType,
                messageText: messageText,
                caption: caption,
                icon: icon,
                buttons: buttons);
        }

        /// <summary>
        /// The constraint checks at compile time that T is a ViewModelBase implementing
        /// IMessageBoxViewModel, which the Type-based path checks only at run time through casts.
        /// </summary>
        public ButtonIdentifier ShowMessageBox<T>(string messageText, string caption, params ButtonIdentifier[] buttons)
             where T : ViewModelBase, IMessageBoxViewModel
        {
            return ShowMessageBox(
                messageBoxViewModelType: typeof(T),
                messageText: messageText,
                caption: caption,
                icon: null,
                buttons: buttons);
        }

        public ButtonIdentifier ShowMessageBox<T>(string messageText, string caption, VELVAVIKSystemIcon icon, params ButtonIdentifier[] buttons)
             where T : ViewModelBase, IMessageBoxViewModel
        {
            return ShowMessageBox(
                messageBoxViewModelType: typeof(T),
                messageText: messageText,
                caption: caption,
                icon: icon,
                buttons: buttons);
        }

        /// <summary>
        /// Buttons are passed exactly as given with no default marking added; the defaults come
        /// from identifiers such as Yes_Default. SetEnvironment runs before ShowAsDialog, and
        /// ShowAsDialog disposes the instance before GetResult is read.
        /// </summary>
        private ButtonIdentifier ShowMessageBox(Type messageBoxViewModelType, string messageText, string caption, VELVAVIKSystemIcon icon, params ButtonIdentifier[] buttons)
        {
            var viewModel = (ViewModelBase)Activator.CreateInstance(messageBoxViewModelType);

(viewModel as IMessageBoxViewModel).SetEnvironment(messageText, caption, icon, buttons);

            var messageBoxViewModel = viewModel as IMessageBoxViewModel;

            ShowAsDialog(viewModel, preventAutoDispose: false);

            return messageBoxViewModel.GetResult();
        }

        /// <summary>
        /// Does nothing without a subscriber.
        /// </summary>
        public void SetFocus(FocusArgument argument, bool preventValidation = false)
        {
            _focusEvent?.Invoke(this, new FocusEventArgs(argument, preventValidation));
        }
        #endregion VMX Extensions

        #region Service-Erweiterungen

        /// <summary>
        /// The type key is the generic argument, not the runtime type. Example:
        /// AddViewModelExtension&lt;IFoo&gt;(x) is found only by GetViewModelExtension&lt;IFoo&gt;.
        /// The list entry is added before the dictionary entry, so a duplicate-key exception still
        /// leaves the extension in the list.
        /// </summary>
        protected TInterface AddViewModelExtension<TInterface>(TInterface viewModelExtension, bool preventAddingToTypeMapping = false)
           where TInterface : IViewModelExtension
        {
            _viewModelExtensionsList.Add(viewModelExtension);

            if (preventAddingToTypeMapping == false)
            {
                _viewModelExtensionStore.Add(typeof(TInterface), viewModelExtension);
            }

            return viewModelExtension;
        }

        TInterface IViewModelForVMX.AddViewModelExtension<TInterface>(TInterface viewModelExtension, bool preventAddingToTypeMapping)
        {
            return this.AddViewModelExtension(viewModelExtension, preventAddingToTypeMapping);
        }

        /// <summary>
        /// For an interface type argument this returns null when nothing was registered under that
        /// exact type.
        /// </summary>
        public TInterface GetViewModelExtension<TInterface>()
             where TInterface : IViewModelExtension
        {
            IViewModelExtension viewModelExtension;

            _viewModelExtensionStore.TryGetValue(typeof(TInterface), out viewModelExtension);

            return (TInterface)viewModelExtension;
        }

        /// <summary>
        /// Returns only type-mapped extensions; GetViewModelExtensionStore also includes those
        /// added with preventAddingToTypeMapping.
        /// </summary>
        public IEnumerable<IViewModelExtension> GetViewModelExtensions()
        {
            return _viewModelExtensionStore.Values;
        }

        protected IEnumerable<IViewModelExtension> GetViewModelExtensionStore()
        {
            return _viewModelExtensionsList;
        }
        #endregion Service-Erweiterungen

        #region Kontext-Verwaltung

        /// <summary>
        /// Creates the context lazily on first request and caches it under TViewModelContext, so
        /// later calls return the same instance. Types derived from ViewModelContextBase get this
        /// view model as their constructor argument; any other type needs a public parameterless
        /// constructor.
        /// </summary>
        public TViewModelContext GetContext<TViewModelContext>()
            where TViewModelContext : IViewModelContext
        {
            IViewModelContext context;

            if (_viewModelContextStore.TryGetValue(typeof(TViewModelContext), out context) == false)
            {
                if (typeof(ViewModelContextBase).IsAssignableFrom(typeof(TViewModelContext)))
                {
                    context = (TViewModelContext)Activator.CreateInstance(typeof(TViewModelContext), new object[] { this });
                }
                else
                {
                    context = Activator.CreateInstance<TViewModelContext>();
                }

                _viewModelContextStore[typeof(TViewModelContext)] = context;
            }

            return (TViewModelContext)context;
        }

        /// <summary>
        /// Replaces any cached or lazily created context of the same type argument; null is
        /// rejected.
        /// </summary>
        public void SetContext<TViewModelContext>(TViewModelContext context)
            where TViewModelContext : IViewModelContext
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            _viewModelContextStore[typeof(TViewModelContext)] = context;
        }

        protected IEnumerable<IViewModelContext> GetViewModelContextStore()
        {
            return _viewModelContextStore.Values;
        }

        /// <summary>
        /// Without a subscriber nothing is shown and the args stay as built, so callers read their
        /// initial values.
        /// </summary>
        private void RaiseDialogOrWindowShowing(DialogOrWindowShowingEventArgs eventArgs)
        {
            if (_dialogOrWindowShowingEvent != null)
            {
                _dialogOrWindowShowingEvent(eventArgs);
            }
        }
        #endregion Kontext-Verwaltung

        #region Dispose Helpers

        /// <summary>
        /// Order matters: Disposing is raised while extensions are still alive, then IDisposable
        /// extensions from the full list, including unmapped ones, are disposed, then the child
        /// store, and the flag is set last. Nothing guards against a second call, which repeats
        /// every step.
        /// </summary>
        public void Dispose()
        {
            OnDisposing();

            foreach (var disposableViewModelExtension in GetViewModelExtensionStore().OfType<IDisposable>())
            {
                disposableViewModelExtension.Dispose();
            }

            _viewModelStore.Dispose();

            _isDisposed = true;
        }
        #endregion Dispose Helpers
    }
}
