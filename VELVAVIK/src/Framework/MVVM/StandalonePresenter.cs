/*
 * Creates a WPF view from a type and binds a view model to it as DataContext. It then serves the
 * view model's requests on the UI thread: dispatching work, focus, visibility and activity
 * queries, binding updates, disabling the content, overlays, opening other views and closing. View
 * events (Loaded, ContentRendered, Closing, IsVisibleChanged) drive lifecycle hooks and a list of
 * deferred actions. A task that completes on the first Loaded makes disable and overlay requests
 * wait until the view exists. RegisterViewModel must be called before Initialize, because binding
 * and extension creation both read ViewModel. Components, presenter extensions and weakly held
 * child presenters are kept per instance and disposed together when the view model raises
 * Disposing.
 */
using VELVAVIK.Framework.IL;
using VELVAVIK.Framework.WPF;
using VELVAVIK.Framework.WPF.Behaviors;
using VELVAVIK.Framework.WPF.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Input.Test;
using System.Windows.Interop;
using System.Windows.Threading;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Stellt die Basis-Implementierung des Presenter-Patterns dar.
    /// </summary>
    public partial class StandalonePresenter : IDisposable
    {
        #region Private Felder

        /// <summary>
        /// Per-instance identity, used as the key in the parent's child list to detect a presenter
        /// being added twice.
        /// </summary>
        private Guid _guid = Guid.NewGuid();

        /// <summary>
        /// Passed to OnShowing; stays true until after the first hide. Example: first show gives
        /// OnShowing(true), a hide posts the reset, and the next show gives OnShowing(false).
        /// </summary>
        private bool _isFirstShowing = true;
        /// <summary>
        /// Separates the first Loaded from later ones, e.g. when the view is removed from and
        /// re-added to the visual tree. It is not reset by ReCreateView, so a recreated view's
        /// first Loaded reports false.
        /// </summary>
        private bool _viewAlreadyLoaded = false;
        /// <summary>
        /// True only while HandleViewModelClosing runs CloseView, so HandleWindowClosing can tell a
        /// close requested by the view model from one started by the user.
        /// </summary>
        private bool _viewModelHasRaisedClosing = false;

        /// <summary>
        /// Holds a single focus request made before the view was loaded; a later request replaces
        /// an earlier one. It runs once after Loaded and is then cleared.
        /// </summary>
        private Action _viewLoadedFocusAction;
        /// <summary>
        /// Set to true by CloseView when the view is not a Window.
        /// </summary>
        private bool _isPopupOrAdornerClosed = false;

        /// <summary>
        /// Number of active DisableViewContent requests; the content is enabled only while this is
        /// zero. Example: two overlapping requests give 1 then 2 (disabled); ending one gives 1
        /// (still disabled); ending both gives 0 (enabled).
        /// </summary>
        private int _disabledCounter;
        /// <summary>
        /// Number of active overlay requests; the overlay is visible while this is above zero, so
        /// nested requests keep it shown until the last one ends.
        /// </summary>
        private int _disabledOverlayCounter;

        /// <summary>
        /// Created by InitializeViewAndDependentComponents and set to null by DestroyView; many
        /// members check it for null for that reason.
        /// </summary>
        private FrameworkElement _view;

        /// <summary>
        /// Actions deferred until the view is loaded and, for Window views, until its content has
        /// rendered. The list is emptied after each run.
        /// </summary>
        private IList<Action> _viewLoadedAndInitializedActionList = new List<Action>();

        /// <summary>
        /// Completed on the first Loaded and never reset. Disable and overlay requests chain onto
        /// it so their setters are resolved only once a loaded view exists.
        /// </summary>
        private TaskCompletionSource<bool> _viewLoadedTaskCompletionSource = new TaskCompletionSource<bool>();

        #endregion Private Felder

        #region Statische Member

        /// <summary>
        /// Static and shared by all presenters: a lazily built accessor that reads a Dispatcher's
        /// private "_disableProcessingCount" field, used by GetAssociatedDispatcher.
        /// </summary>
        private static Func<object, int> _getDisableProcessingCountMethod = null;

        /// <summary>
        /// Guards the one-time creation of the accessor above.
        /// </summary>
        private static object _getDisableProcessingCountMethodLockObject = new object();

        #endregion Statische Member

        #region DLL Imports

        /// <summary>
        /// Win32 import that enables or disables mouse and keyboard input to the window with the
        /// given handle.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool EnableWindow(IntPtr hwnd, bool enable);

        #endregion DLL Imports

        #region Dependency-Felder

        /// <summary>
        /// Keyed by the AddComponent type argument, so there is at most one component per type;
        /// Dictionary.Add throws ArgumentException on a second registration for the same type.
        /// </summary>
        private IDictionary<Type, object> _componentStore = new Dictionary<Type, object>(); // Verknüpft Interface Typen mit einer Implementierung, d.h. Dependency Injection Container
        /// <summary>
        /// Keyed by an identifier type. OnInitialize uses the extension's concrete runtime type and
        /// AddPresenterExtension&lt;T&gt; uses T, so GetPresenterExtension&lt;T&gt; finds only an
        /// entry stored under exactly T.
        /// </summary>
        private IDictionary<Type, IPresenterExtension> _presenterExtensionStore = new Dictionary<Type, IPresenterExtension>();
        /// <summary>
        /// Children are held through WeakReference so the parent does not keep them alive. Dead
        /// entries stay in the list and are filtered out when ChildPresenter is read.
        /// </summary>
        private IList<KeyValuePair<Guid, WeakReference>> _childPresenterCollection = new List<KeyValuePair<Guid, WeakReference>>();

        #endregion Dependency-Felder

        /// <summary>
        /// Raised from ViewModel_Disposing, before OnDisposing and before components and extensions
        /// are disposed.
        /// </summary>
        public event EventHandler Disposing;

        /// <summary>
        /// Only records the view type and parent and registers with the parent; the view is not
        /// created until Initialize.
        /// </summary>
        public StandalonePresenter(Type viewType, StandalonePresenter parentPresenter)
        {
            this.ViewType = viewType;
            this.ParentPresenter = parentPresenter;
            if (this.ParentPresenter != null)
                this.ParentPresenter.AddChildPresenter(this);
        }

        /// <summary>
        /// Order matters: create the view, set DataContext, hook the view events, then create
        /// extensions. OnInitialize calls ViewModel.GetType(), so it fails with a
        /// NullReferenceException if RegisterViewModel was not called first.
        /// </summary>
        public void Initialize()
        {
            this.InitializeViewAndDependentComponents();
            this.BindViewModelToView();
            this.RegisterIntern();

            this.OnInitialize();
        }

        private void InitializeViewAndDependentComponents()
        {
            // Requires ViewType to have a public parameterless constructor; the cast throws
            // InvalidCastException if the created object is not a FrameworkElement.
            this._view = (FrameworkElement)Activator.CreateInstance(this.ViewType);

            // Maps the view to this presenter so the presenter can be found from the view;
            // DestroyView removes the mapping.
            StandalonePresenterStore.SetPresenter(this._view, this);

            // Runs before BindViewModelToView, so OnViewCreated overrides see a view whose
            // DataContext is not yet set.
            this.OnViewCreatedIntern();
        }

        private void RegisterIntern()
        {
            this._view.Loaded += HandleViewLoaded;

            // Only Window views get these: ContentRendered runs the deferred action list, and
            // Closing is routed through the view model's closing commands.
            if (this._view is Window)
            {
                ((Window)this._view).ContentRendered += HandleWindowContentRendered;
                ((Window)this._view).Closing += HandleWindowClosing;
            }

            // Drives OnShowing/OnHiding and the view model's IsVisible notification.
            this._view.IsVisibleChanged += HandleIsVisibleChanged;
        }

        /// <summary>
        /// Repeats the Initialize steps except OnInitialize, so extensions are not created again.
        /// _viewAlreadyLoaded and the load task keep their values, so the new view's first Loaded
        /// reports false and the disable and overlay requests do not wait for it.
        /// </summary>
        protected void ReCreateView()
        {
            this.InitializeViewAndDependentComponents();
            this.BindViewModelToView();
            this.RegisterIntern();
        }

        public Guid Guid
        {
            get { return this._guid; }
        }

        public StandalonePresenter ParentPresenter { get; private set; }

        public IEnumerable<StandalonePresenter> ChildPresenter
        {
            get
            {
                // ToList returns a snapshot of the live children, so later collection or additions
                // do not change a list the caller already holds.
                return this._childPresenterCollection
                    .Where(m => m.Value.IsAlive)
                    .Select(m => (StandalonePresenter)m.Value.Target)
                    .ToList();
            }
        }

        /// <summary>
        /// Liefert die View, wenn das Presenter-Objekt einem View-Objekt zugewiesen ist.
        /// </summary>
        public FrameworkElement View
        {
            get { return this._view; }
        }

        /// <summary>
        /// Liefert das ViewModel, wenn das Presenter-Objekt einem ViewModel-Objekt zugewiesen ist.
        /// </summary>
        public ViewModelBase ViewModel { get; private set; }

        /// <summary>
        /// Delegates to the application-wide manager in MVVMApplication; it is not stored per
        /// presenter.
        /// </summary>
        protected ViewDependencyManager ViewDependencyManager => MVVMApplication.ViewDependencyManager;

        /// <summary>
        /// Liefert den Typ des Views, der durch den concreten Presenter gemanaged wird. 
        /// </summary>
        protected Type ViewType { get; private set; }

        /// <summary>
        /// Liefert den Setter der befähigt den Inhalt des Views zu deaktivieren.
        /// </summary>
        protected virtual Action<bool> GetIsViewContentEnabledSetter()
        {
            // The default setter toggles View.IsEnabled. The null check runs each time the setter
            // is called, so it does nothing if the view was destroyed after the setter was
            // obtained.
            return v =>
            {
                if (this.View != null)
                {
                    this.View.IsEnabled = v;
                }
            };
        }

        /// <summary>
        /// Liefert den Setter der befähigt den Inhalt des Views zu überdecken.
        /// </summary>
        protected virtual Action<bool> GetIsDisabledOverlayVisibleSetter(DisableOverlayMode mode)
        {
            // Window modes search the top-level parent for an IBlackOverlayContainer; the other
            // modes need the view itself to implement it. Transparent modes set
            // IsDisabledOverlayVisible, the others set IsBlackOverlayVisible. Example: BlackWindow
            // sets IsBlackOverlayVisible on the top-level container, and TransparentOverlay sets
            // IsDisabledOverlayVisible on the view. Null is returned when there is no view or no
            // container, and callers then leave the counter untouched.
            IBlackOverlayContainer blackOverlayContainer = null;
            if (this.View != null)
            {
                if (mode == DisableOverlayMode.TransparentWindow || mode == DisableOverlayMode.BlackWindow)
                {
                    blackOverlayContainer = this.View.GetTopLevelParent<IBlackOverlayContainer>();
                }
                else
                {
                    blackOverlayContainer = this.View as IBlackOverlayContainer;
                }
                if (blackOverlayContainer != null)
                {
                    if (mode == DisableOverlayMode.TransparentOverlay || mode == DisableOverlayMode.TransparentWindow)
                        return delegate (bool v) { blackOverlayContainer.IsDisabledOverlayVisible = v; };
                    else
                        return delegate (bool v) { blackOverlayContainer.IsBlackOverlayVisible = v; };
                }
            }

            return null;
        }

        public virtual void RegisterViewModel(ViewModelBase viewModel)
        {
            // Each event is reached through an explicit IViewModel cast, so the view model must
            // implement IViewModel or the cast throws. Call this before Initialize.
            this.ViewModel = viewModel;
            ((IViewModel)viewModel).DialogOrWindowShowing += this.HandleDialogOrWindowViewModelShowing;
            ((IViewModel)viewModel).WindowClosing += this.HandleViewModelClosing;
            ((IViewModel)viewModel).RequestIsViewVisible += this.HandleRequestIsViewVisible;
            ((IViewModel)viewModel).RequestIsViewInFront += this.HandleRequestIsViewInFront;
            ((IViewModel)viewModel).RequestIsWindowActive += this.HandleRequestIsWindowActive;
            ((IViewModel)viewModel).RequestIsViewLoaded += this.HandleRequestIsViewLoaded;
            ((IViewModel)viewModel).RequestUpdateCurrentBinding += this.HandleRequestUpdateCurrentBinding;

            // Dispatcher
            ((IViewModel)viewModel).InvokeInUI += this.HandleInvokeInUI;
            ((IViewModel)viewModel).BeginInvokeInUI += this.HandleBeginInvokeInUI;

            // Busy UI
            ((IViewModel)viewModel).DisableViewContent += this.HandleDisableViewContent;
            ((IViewModel)viewModel).ShowDisableOverlayOnView += this.HandleShowDisableOverlayOnView;
            ((IViewModel)viewModel).Focus += this.HandleFocus;

            // registrierte Handler für das Dispose Event
            ((INotifyPropertyChanged)viewModel).PropertyChanged += this.ViewModel_PropertyChanged;
            ((IViewModel)viewModel).Disposing += this.ViewModel_Disposing;
        }

        /// <summary>
        /// Removes exactly the handlers RegisterViewModel added and clears ViewModel. The view
        /// subscriptions made in RegisterIntern are left in place.
        /// </summary>
        public virtual void UnregisterViewModel(ViewModelBase viewModel)
        {
            ((IViewModel)viewModel).BeginInvokeInUI -= this.HandleBeginInvokeInUI;
            ((IViewModel)viewModel).InvokeInUI -= this.HandleInvokeInUI;

            ((IViewModel)viewModel).Disposing -= this.ViewModel_Disposing;
            ((INotifyPropertyChanged)viewModel).PropertyChanged -= this.ViewModel_PropertyChanged;

            ((IViewModel)viewModel).Focus -= this.HandleFocus;
            ((IViewModel)viewModel).RequestUpdateCurrentBinding -= this.HandleRequestUpdateCurrentBinding;
            ((IViewModel)viewModel).RequestIsViewLoaded -= this.HandleRequestIsViewLoaded;
            ((IViewModel)viewModel).RequestIsViewVisible -= this.HandleRequestIsViewVisible;
            ((IViewModel)viewModel).RequestIsViewInFront -= this.HandleRequestIsViewInFront;
            ((IViewModel)viewModel).RequestIsWindowActive -= this.HandleRequestIsWindowActive;
            ((IViewModel)viewModel).WindowClosing -= this.HandleViewModelClosing;
            ((IViewModel)viewModel).DialogOrWindowShowing -= this.HandleDialogOrWindowViewModelShowing;

            ((IViewModel)viewModel).DisableViewContent -= this.HandleDisableViewContent;
            ((IViewModel)viewModel).ShowDisableOverlayOnView -= this.HandleShowDisableOverlayOnView;

            this.ViewModel = null;
        }

        /// <summary>
        /// Liefert die Instanz der Komponente.
        /// </summary>
        public T GetComponent<T>() where T : class
        {
            object resultObj = null;
            // When no component is registered for T, resultObj stays null, so null is returned
            // rather than an exception.
            this._componentStore.TryGetValue(typeof(T), out resultObj);
            return (T)resultObj;
        }

        public T GetPresenterExtension<T>() where T : IPresenterExtension
        {
            IPresenterExtension resultObj = null;
            // Looks up only the exact key typeof(T); an extension stored under its concrete type
            // is not found through an interface it implements.
            this._presenterExtensionStore.TryGetValue(typeof(T), out resultObj);
            return (T)resultObj;
        }

        /// <summary>
        /// Wird aufgerufen nach dem Laden der View.
        /// </summary>
        protected virtual void OnSetFocusAfterViewLoadedAndInitialized(bool isFirstViewLoaded)
        {
            // Default behaviour, reached from the deferred Loaded action when no pending focus
            // request is stored.
            this.ViewModel.OnSetFocusAfterViewLoadedAndInitialized(isFirstViewLoaded);
        }

        /// <summary>
        /// Wird aufgerufen wenn sich die ViewModel-Eigenschaft ändert.
        /// </summary>
        protected virtual void OnViewModelPropertyChanged(PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Wird aufgerufen wenn die View erzeugt wird.
        /// </summary>
        protected virtual void OnViewCreated()
        {
        }

        /// <summary>
        /// Wird aufgerufen wenn die View geladen worden ist.
        /// </summary>
        /// <param name="isFirstViewLoaded">Gibt an, dass die View zum ersten Mal geladen worden ist.</param>
        protected virtual void OnViewLoaded(bool isFirstViewLoaded)
        {
        }

        /// <summary>
        /// Wird aufgerufen wenn die View angezeigt wird.
        /// </summary>
        protected virtual void OnShowing(bool firstShowing)
        {
        }

        /// <summary>
        /// Wird aufgerufen wenn die View versteckt wird.
        /// </summary>
        protected virtual void OnHiding()
        {
        }

        /// <summary>
        /// Wird aufgerufen wenn die View disposed wird.
        /// </summary>
        protected virtual void OnDisposing()
        {
        }

        /// <summary>
        /// Verhindert die Validierung BEVOR das Control fokussiert wird (wichtig).
        /// </summary>
        protected virtual void PreventValidation(Action action)
        {
        }

        protected virtual void OnInitialize()
        {
            // Asks the dependency manager for factory delegates registered for the view model's
            // runtime type and invokes each with (presenter, view model) through DynamicInvoke.
            // Null results are skipped.
            foreach (var presenterFactory in this.ViewDependencyManager.GetPresenterExtensionFactoriesByViewModelType(this.ViewModel.GetType()))
            {
                var presenterExtension = (IPresenterExtension)presenterFactory.DynamicInvoke(this, this.ViewModel);
                if (presenterExtension != null)
                {
                    // Stored under the concrete type, so two factories that return the same type
                    // make Dictionary.Add throw ArgumentException.
                    this.AddPresenterExtension(presenterExtension.GetType(), presenterExtension);
                }
            }
        }

        protected void AddChildPresenter(StandalonePresenter childPresenter)
        {
            // A Guid that is already present throws NotSupportedException rather than creating a
            // second entry.
            if (this._childPresenterCollection
                .Where(m => m.Key == childPresenter.Guid)
                .Any())
            {
                throw new NotSupportedException("ChildPresenter wurde bereits hinzugefügt => Architekturproblem");
            }
            this._childPresenterCollection.Add(new KeyValuePair<Guid, WeakReference>(childPresenter.Guid,
                new WeakReference(childPresenter)));
        }

        protected void AddComponent<TInterface>(TInterface component) where TInterface : class
        {
            // Dictionary.Add throws ArgumentException if a component is already registered under
            // TInterface; call RemoveComponent first to replace it.
            this._componentStore.Add(typeof(TInterface), component);
        }

        protected void RemoveComponent<TInterface>() where TInterface : class
        {
            this.RemoveComponent(typeof(TInterface));
        }

        private void RemoveComponent(Type componentType)
        {
            object component;
            // Does nothing if no component is registered. A disposable component is disposed
            // before it is removed, so the store owns what is added to it.
            if (this._componentStore.TryGetValue(componentType, out component))
            {
                // wenn die Komponente disposable ist
                if (component is IDisposable)
                    ((IDisposable)component).Dispose();

                // Komponente vergessen
                this._componentStore.Remove(componentType);
            }
        }

        protected TInterface AddPresenterExtension<TInterface>(TInterface presenterExtension) where TInterface : IPresenterExtension
        {
            // Returns the same instance so the caller can assign and register in one expression.
            this.AddPresenterExtension(typeof(TInterface), presenterExtension);

            return presenterExtension;
        }

        protected void RemovePresenterExtension<TInterface>() where TInterface : IPresenterExtension
        {
            this.RemovePresenterExtension(typeof(TInterface));
        }

        private void RemovePresenterExtension(Type presenterExtensionType)
        {
            IPresenterExtension presenterExtension;
            // Same ownership rule as RemoveComponent: a disposable extension is disposed, then
            // forgotten; a missing key is a no-op.
            if (this._presenterExtensionStore.TryGetValue(presenterExtensionType, out presenterExtension))
            {
                // wenn die Komponente disposable ist
                if (presenterExtension is IDisposable)
                    ((IDisposable)presenterExtension).Dispose();

                // Komponente vergessen
                this._presenterExtensionStore.Remove(presenterExtensionType);
            }
        }

        private void AddPresenterExtension(Type presenterExtensionIdentifierType, IPresenterExtension presenterExtension)
        {
            this._presenterExtensionStore.Add(presenterExtensionIdentifierType, presenterExtension);
        }

        protected void DestroyView()
        {
            // Removes the store mapping before the reference is cleared, since the view is needed
            // as the key. Afterwards the null-checking members do nothing, and
            // GetAssociatedDispatcher uses the application dispatcher.
            StandalonePresenterStore.RemovePresenter(this._view);
            this._view = null;
        }

        #region Interne Methoden

        /// <summary>
        /// Bindet das ViewModel an die View. Wird auch nach dem Deaktivieren/Reaktivieren aufgerufen.
        /// </summary>
        protected virtual void BindViewModelToView()
        {
            // Also called from ReCreateView, so it must work on a freshly created view.
            this.View.DataContext = this.ViewModel;
        }

        /// <summary>
        /// Wird aufgerufen wenn der Fokus gesetzt werden soll. Falls eine spezielle Logik gewünscht wird,
        /// kann dies in einer abgeleiteten Klasse überschrieben werden.
        /// </summary>
        protected virtual void OnFocus(FocusArgument argument)
        {
            // Maps each FocusArgument to a focus strategy; any value not listed here does nothing.
            if (argument == FocusArgument.FirstControl)
            {
                this.FocusFirstControl();
            }
            else if (argument == FocusArgument.LogicalFocus)
            {
                this.FocusLogicalFocus();
            }
            else if (argument == FocusArgument.FirstControl_IfViewIsActiveWindow)
            {
                this.FocusFirstControlIfViewIsActiveWindow();
            }
            else if (argument == FocusArgument.MoveFocusForwardWithTabSimulation)
            {
                this.SimulateTabOnCurrentFocusedElement();
            }
            else if (argument == FocusArgument.MoveFocusBackwardWithTabSimulation)
            {
                // Passing false makes the simulated key Shift+Tab and the fallback direction
                // Previous.
                this.SimulateTabOnCurrentFocusedElement(false);
            }
        }

        /// <summary>
        /// Liefert das erste Fokussierbare Control in einer Gruppe sequenziell. Ist das Control nicht beschreibbar, wird das nächste genommen.
        /// </summary>
        protected virtual Control GetFirstControl()
        {
            // only my controls
            var control = this.View.GetFirstTabControl() as Control;
            // Keeps the found control only if the IsAncestor check against the view passes;
            // otherwise null is returned and FocusFirstControl does nothing.
            if (control != null && !control.IsAncestor(this.View))
                control = null;

            return control;
        }

        /// <summary>Führt die gegebene asynchrone Aktion in der UI aus.</summary>
        protected async Task InvokeInUI(Func<Task> action, DispatcherPriority priority = DispatcherPriority.Send)
        {
            // This completion is only set after the wrapped async action has finished (or failed).
            // Awaiting it therefore waits for the whole asynchronous action, not just
            // for the dispatcher to accept it.
            var finishedTask = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The async lambda becomes an async void Action, so the dispatcher's synchronous
            // Invoke returns once the lambda reaches its first unfinished await. The try/catch
            // moves any exception into finishedTask instead of letting it escape the async void
            // lambda.
            this.InvokeInUI(new Action(async () =>
            {
                try
                {
                    // ConfigureAwait(false) lets SetResult run off the UI thread after the
                    // action's first await.
                    await action.Invoke().ConfigureAwait(false);
                    finishedTask.SetResult(null);
                }
                catch (Exception ex)
                {
                    finishedTask.SetException(ex);
                }
            }), priority);
            // Rethrows the action's exception to the caller. RunContinuationsAsynchronously stops
            // this continuation from running inline inside SetResult on the completing thread.
            await finishedTask.Task.ConfigureAwait(false);
        }

        /// <summary>Führt die gegebene Aktion in der UI aus.</summary>
        protected void InvokeInUI(Action action, DispatcherPriority priority = DispatcherPriority.Send)
        {
            // Blocks the caller until the action has run. With the default Send priority, a call
            // already on that dispatcher's thread runs the action immediately.
            this.GetAssociatedDispatcher().Invoke(action, priority);
        }

        /// <summary>Führt die gegebene Aktion asynchron in der UI aus.</summary>
        protected DispatcherOperation BeginInvokeInUI(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // Queues the action and returns at once; the returned DispatcherOperation can be
            // awaited or aborted.
            return this.GetAssociatedDispatcher().BeginInvoke(action, priority);
        }


        /// <summary>Liefert den assoziierten Dispatcher.</summary>
        /// <returns>Den Dispatcher der View. Den Application-Dispatcher, falls keine View vorhanden ist oder
        /// der Dispatcher der View nicht der Application-Dispatcher ist und die Verarbeitung gerade deaktiviert hat.
        /// </returns>
        private Dispatcher GetAssociatedDispatcher()
        {
            // Double-checked locking: the accessor is built once for all presenters, and later
            // calls skip the lock.
            if (_getDisableProcessingCountMethod == null)
            {
                lock (_getDisableProcessingCountMethodLockObject)
                {
                    if (_getDisableProcessingCountMethod == null)
                    {
                        _getDisableProcessingCountMethod = ILMemberAccessor.GetPrivateClassMemberAccessor<int>(typeof(Dispatcher), "_disableProcessingCount");
                    }
                }
            }

            // Example: a view on a second UI thread whose dispatcher reports a count of 2 makes
            // the work go to the application dispatcher. A view on the main thread always gets its
            // own dispatcher, because the count is read only when the two dispatchers differ. No
            // view also means the application dispatcher.
            if ((this.View == null) ||
                (Application.Current.Dispatcher != this.View.Dispatcher &&
                 _getDisableProcessingCountMethod(this.View.Dispatcher) > 0))
            {
                return Application.Current.Dispatcher;
            }
            else
            {
                return this.View.Dispatcher;
            }
        }

        #endregion Interne Methoden

        #region Life Cycle

        private void OnViewCreatedIntern()
        {
            this.OnViewCreated();
        }

        /// <summary>
        /// Gibt das Disposing weiter und disposed alle Komponenten und Presenter-Erweiterungen.
        /// </summary>
        private void ViewModel_Disposing(object sender, EventArgs e)
        {
            // Order: notify subscribers, run the OnDisposing hook, then dispose. The stores are
            // not cleared, so the disposed objects remain registered.
            if (this.Disposing != null)
                this.Disposing(this, e);

            this.OnDisposing();

            // OfType<IDisposable> skips components that are not disposable.
            foreach (var component in this._componentStore.Values.OfType<IDisposable>())
                component.Dispose();

            foreach (var presenterExtension in this._presenterExtensionStore.Values.OfType<IDisposable>())
                presenterExtension.Dispose();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnViewModelPropertyChanged(e);
        }

        /// <summary>
        /// Deaktiviert den Inhalt der View, bis die übergebene Task abgeschlossen ist.
        /// </summary>
        async private void HandleDisableViewContent(object sender, TaskCompletionSource<bool> e)
        {
            // Async void bridge from the view model event to the awaitable method.
            await this.DisableViewContent(e);
        }
        internal async Task DisableViewContent(TaskCompletionSource<bool> taskCompletionSource)
        {
            Action<bool> setter = null;

            // disable ausführen, wenn die View geladen worden ist
            var setterTask = this._viewLoadedTaskCompletionSource.Task.ContinueWith(t =>
            {
                this.InvokeInUI(() =>
                {
                    setter = this.GetIsViewContentEnabledSetter();
                    if (setter != null)
                    {
                        // After the increment the counter is at least 1, so setter receives false
                        // and the content is disabled.
                        this._disabledCounter++;
                        setter(this._disabledCounter == 0);
                    }
                }, DispatcherPriority.Send);
            });

            // warten bis Dispose des PreventRegion-Objekts im ViewModel aufgerufen wird
            await taskCompletionSource.Task.ConfigureAwait(false);

            // sichergehen das setter nicht null ist
            await setterTask.ConfigureAwait(false);

            // Setz die Eigenschaft wieder auf den ursprünglichen Wert
            this.InvokeInUI(() =>
            {
                // Decrements only when a setter was found, so requests that found no setter leave
                // the counter balanced. Example: counter 2 goes to 1, setter(false), still
                // disabled; the last request gives 0, setter(true).
                if (setter != null)
                {
                    this._disabledCounter--;

                    setter(this._disabledCounter == 0);
                }
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Zeigt ein Overlay über der View an, bis die Task der Argumente abgeschlossen ist.
        /// </summary>
        async private void HandleShowDisableOverlayOnView(object sender, ShowOverlayEventArgs args)
        {
            await this.ShowDisableOverlayOnView(args);
        }
        /// <summary>
        /// Works like DisableViewContent, but the restore is chained onto the setter task instead
        /// of awaited, so this method returns as soon as the request's task completes, even if the
        /// view has not loaded yet.
        /// </summary>
        internal async Task ShowDisableOverlayOnView(ShowOverlayEventArgs args)
        {
            Action<bool> setter = null;

            // disable ausführen, wenn die View geladen worden ist
            var setterTask = this._viewLoadedTaskCompletionSource.Task.ContinueWith(t =>
            {
                this.InvokeInUI(() =>
                {
                    setter = this.GetIsDisabledOverlayVisibleSetter(args.Mode);
                    if (setter != null)
                    {
                        this._disabledOverlayCounter++;
                        // Example: the first request gives counter 1 and setter(true), so the
                        // overlay is shown; a second request gives 2 and it stays shown.
                        setter(this._disabledOverlayCounter > 0);
                    }
                }, DispatcherPriority.Send);
            });

            // warten bis Dispose des PreventRegion-Objekts im ViewModel aufgerufen wird
            await args.TaskCompletionSource.Task.ConfigureAwait(false);

            // in fire und forget modus ausführen
            setterTask.ContinueWith(t =>
            {
                // Setz die Eigenschaft wieder auf den ursprünglichen Wert
                this.InvokeInUI(() =>
                {
                    if (setter != null)
                    {
                        this._disabledOverlayCounter--;

                        // Hides the overlay only when the last active request ends; 2 goes to 1
                        // and keeps it shown, 1 goes to 0 and hides it.
                        setter(this._disabledOverlayCounter > 0);
                    }
                }, DispatcherPriority.Send);
            });
        }

        #region Fokus-Handling

        private void HandleFocus(object sender, FocusEventArgs e)
        {
            // The View check runs inside the deferred action, so a view destroyed before the
            // action runs is ignored.
            this.RunFocusAction(() =>
                {
                    if (this.View != null)
                    {
                        if (e.PreventValidation)
                        {
                            // The base PreventValidation does not call its action, so with
                            // PreventValidation set, focus happens only if a derived class
                            // overrides it and calls the action.
                            this.PreventValidation(() =>
                            {
                                this.OnFocus(e.FocusArgument);
                            });
                        }
                        else
                        {
                            this.OnFocus(e.FocusArgument);
                        }
                    }
                });
        }

        protected virtual void RunFocusAction(Action focusAction)
        {
            // Runs on the UI thread. An unloaded view stores the action, replacing any earlier
            // pending one, and HandleViewLoaded's deferred action runs it later.
            this.InvokeInUI(() =>
            {
                if (View != null && View.IsLoaded)
                {
                    focusAction();
                }
                else
                {
                    this._viewLoadedFocusAction = focusAction;
                }
            }, DispatcherPriority.Send);
        }

        private void FocusFirstControlIfViewIsActiveWindow()
        {
            // Does nothing for views that are not Window instances, and for inactive windows.
            var window = this.View as Window;
            if (window != null && window.IsActive)
                this.FocusFirstControl();
        }

        protected void FocusLogicalFocus()
        {
            // Only UIElement results are focused; a logically focused ContentElement is ignored.
            var logicalFocus = this.GetLogicalFocus() as UIElement;
            if (logicalFocus != null)
            {
                logicalFocus.Focus();
            }
        }

        public virtual IInputElement GetLogicalFocus()
        {
            if (this.View == null)
                return null;

            // Returns the focused element of the view's focus scope, i.e. logical focus, which can
            // differ from keyboard focus.
            return FocusManager.GetFocusedElement(FocusManager.GetFocusScope(View));
        }

        protected virtual void FocusFirstControl()
        {
            var ctl = this.GetFirstControl();
            if (ctl != null)
            {
                try
                {
                    // Focus is set inside ForceSelectAll; any exception from it is swallowed.
                    TextBoxSelectAllBehavior.ForceSelectAll(() =>
                    {
                        ctl.Focus();
                    });
                }
                catch (Exception)
                {
                }
            }
        }

        private void SimulateTabOnCurrentFocusedElement(Boolean isForwardDirection = true)
        {
            // Works on the current keyboard focus, which need not be inside this view.
            var focusedElement = Keyboard.FocusedElement as UIElement;
            if (focusedElement != null)
            {
                // simulate the Tab key
                SendKeys.Send(focusedElement, Key.Tab, isForwardDirection ? ModifierKeys.None : ModifierKeys.Shift);

                // if the above did not work, move the focus manually
                if (Keyboard.FocusedElement as UIElement == focusedElement)
                {
                    // Runs only if the simulated key left keyboard focus on the same element; the
                    // traversal then moves focus directly.
                    focusedElement.MoveFocus(new TraversalRequest(isForwardDirection
                                                                    ? FocusNavigationDirection.Next
                                                                    : FocusNavigationDirection.Previous));
                }
            }
        }

        #endregion Fokus-Handling

        #region Handle-Methoden

        /// <summary>
        /// Read without dispatching, on the thread that raised the request. With no view, e.Value
        /// keeps the value the requester set.
        /// </summary>
        private void HandleRequestIsViewVisible(object sender, VELVAVIK.Framework.WPF.RequestValueEventArgs<bool> e)
        {
            if (this.View != null)
            {
                e.Value = View.IsVisible;
            }
        }

        /// <summary>
        /// Sets e.Value to true only when the view is visible and its top-level Window is active;
        /// otherwise the value is left unchanged.
        /// </summary>
        private void HandleRequestIsViewInFront(object sender, VELVAVIK.Framework.WPF.RequestValueEventArgs<bool> e)
        {
            this.InvokeInUI(() =>
            {
                if (this.View != null && View.IsVisible)
                {
                    var parentWindow = this.View.GetTopLevelParent<Window>();
                    if (parentWindow?.IsActive ?? false)
                    {
                        e.Value = true;
                    }
                }
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Same as the in-front query but without the visibility condition: only the top-level
        /// Window's IsActive counts.
        /// </summary>
        private void HandleRequestIsWindowActive(object sender, VELVAVIK.Framework.WPF.RequestValueEventArgs<bool> e)
        {
            this.InvokeInUI(() =>
            {
                if (this.View != null)
                {
                    var parentWindow = this.View.GetTopLevelParent<Window>();
                    if (parentWindow?.IsActive ?? false)
                    {
                        e.Value = true;
                    }
                }
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Read directly like the visibility query; with no view, e.Value is left unchanged.
        /// </summary>
        private void HandleRequestIsViewLoaded(object sender, VELVAVIK.Framework.WPF.RequestValueEventArgs<bool> e)
        {
            if (this.View != null)
            {
                e.Value = View.IsLoaded;
            }
        }

        /// <summary>
        /// Affects only the focused element of the view's focus scope and the controls ViewHelper
        /// returns for it. UpdateSource writes the current control values to the view model; any
        /// other mode reloads them from it.
        /// </summary>
        private void HandleRequestUpdateCurrentBinding(object sender, RequestUpdateCurrentBindingEventArgs e)
        {
            this.InvokeInUI(() =>
            {
                if (this.View != null)
                {
                    if (FocusManager.GetFocusScope(this.View) is DependencyObject focusScope &&
                        FocusManager.GetFocusedElement(focusScope) is DependencyObject focusedElement)
                    {
                        foreach (var childControl in ViewHelper.GetTemplatedParentControls(focusedElement))
                        {
                            foreach (var bindingExpression in ViewHelper.GetBindingExpressions(childControl).OfType<BindingExpression>())
                            {
                                if (e.Mode == RequestUpdateCurrentBindingMode.UpdateSource)
                                {
                                    bindingExpression.UpdateSource();
                                }
                                else
                                {
                                    bindingExpression.UpdateTarget();
                                }
                            }
                        }
                    }
                }
            }, DispatcherPriority.Send);
        }

        private void HandleRequestCurrentBindingToUpdateTarget(object sender, EventArgs e)
        {
            // Same traversal as above but always UpdateTarget, run on the calling thread, with no
            // check of View for null.
            if (FocusManager.GetFocusScope(this.View) is DependencyObject focusScope && 
                FocusManager.GetFocusedElement(focusScope) is DependencyObject focusedElement)
            {
                foreach (var childControl in ViewHelper.GetTemplatedParentControls(focusedElement))
                {
                    foreach (var bindingExpression in ViewHelper.GetBindingExpressions(childControl).OfType<BindingExpression>())
                    {
                        bindingExpression.UpdateTarget();
                    }
                }
            }
        }

        private void HandleDialogOrWindowViewModelShowing(DialogOrWindowShowingEventArgs eventArgs)
        {
            var view = this.View; // weil später wieder closing auf die View aufgerufen wird, was aber asynchron ist => AccessError in Invoke
            var action = new Action(() =>
            {
                // Gets or creates the presenter for the view model being shown and passes this
                // presenter's view to ShowView, captured before any dispatching.
                var presenter = StandalonePresenterFactory.Default.GetOrCreatePresenter(eventArgs.ViewModel, null);
                presenter.ShowView(eventArgs, view);
            });

            // Invoke-Aufruf optimieren wie im WPF-Framework
            if ((view != null && view.Dispatcher.CheckAccess()) ||
                (view == null && Application.Current.Dispatcher.CheckAccess()))
            {
                // Runs inline when already on the right thread; otherwise a synchronous Invoke, so
                // the caller returns only after the view has been shown.
                action();
            }
            else if (view != null)
            {
                view.Dispatcher.Invoke(action);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        #endregion Handle-Methoden

        #region Event-Handler

        private void HandleViewLoaded(object sender, RoutedEventArgs e)
        {
            // Example: the first Loaded gives true, and a later Loaded after removal and re-adding
            // gives false.
            bool isFirstViewLoaded = false;
            if (!this._viewAlreadyLoaded)
            {
                // jetzt ist das erste mal geladen
                this._viewAlreadyLoaded = true;
                isFirstViewLoaded = true;
            }

            this.OnViewLoaded(isFirstViewLoaded);

            // The command is optional; when set it receives the same first-load flag.
            if (this.ViewModel.ViewLoadedCommand != null)
                this.ViewModel.ViewLoadedCommand.Execute(isFirstViewLoaded);

            // Each Loaded queues one entry. When it runs, it posts at Loaded priority; a stored
            // focus request wins over the view model's default focus logic and is cleared after
            // use.
            this._viewLoadedAndInitializedActionList.Add(() => this.BeginInvokeInUI(() =>
            {
                if (this._viewLoadedFocusAction != null)
                {
                    this._viewLoadedFocusAction();
                    this._viewLoadedFocusAction = null;
                }
                else
                    this.OnSetFocusAfterViewLoadedAndInitialized(isFirstViewLoaded);
            }, DispatcherPriority.Loaded));

            // letzte Aktion, damit die den Rest nicht blockiert
            if (!(this.View is Window))
            {
                // Window views run the list from ContentRendered instead, so their focus work
                // waits until the content has rendered.
                this.RunOnViewLoadedAndInitializedActionList();
            }

            if (isFirstViewLoaded)
            {
                // Guarded by the first-load flag because a second SetResult would throw
                // InvalidOperationException.
                _viewLoadedTaskCompletionSource.SetResult(true);
            }
        }

        private void HandleWindowContentRendered(object sender, EventArgs e)
        {
            // Window views run the deferred list here, after their content has rendered.
            this.RunOnViewLoadedAndInitializedActionList();
        }

        internal virtual void RunOnViewLoadedAndInitializedActionList()
        {
            // Runs the actions in the order they were added, then empties the list so none runs
            // twice.
            foreach (var action in this._viewLoadedAndInitializedActionList)
                action();

            this._viewLoadedAndInitializedActionList.Clear();
        }

        protected virtual void InvokeOnViewLoadedAndInitialized(Action action)
        {
            this.InvokeInUI(() =>
            {
                // Runs at once if the view is loaded, otherwise queues the action for the next run
                // of the list. View must not be null here.
                if (this.View.IsLoaded)
                {
                    // Aktion sofort ausführen
                    action();
                }
                else
                {
                    this._viewLoadedAndInitializedActionList.Add(() => action());
                }
            }, DispatcherPriority.Send);
        }

        private void HandleWindowClosing(object sender, CancelEventArgs e)
        {
            // Only a close started outside the view model asks UserWindowClosingCommand. Its
            // arguments start with the current Cancel value, and the result is copied back, so the
            // command can veto the close.
            if (!this._viewModelHasRaisedClosing)
            {
                var closingArgs = new ViewClosingEventArgs(null) { Cancel = e.Cancel };
                this.ViewModel.UserWindowClosingCommand.Execute(closingArgs);

                e.Cancel = closingArgs.Cancel;
            }

            // Runs for every close that was not cancelled, including closes requested by the view
            // model.
            if (!e.Cancel)
                this.ViewModel.WindowClosingCommand.Execute(e);
        }

        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Passes the first-showing flag; it is reset only after a hide.
                this.OnShowing(this._isFirstShowing);
            }
            else
            {
                // The reset is posted at Background priority, so it happens after the handlers for
                // the current change have run.
                this.BeginInvokeInUI(() => { this._isFirstShowing = false; }, DispatcherPriority.Background);
                this.OnHiding();
            }

            // Notifies bindings and listeners that the view model's IsVisible may have changed,
            // for both shows and hides.
            this.ViewModel.RaisePropertyChanged(vm => vm.IsVisible);
        }

        #endregion Event-Handler

        private void HandleViewModelClosing()
        {
            this.InvokeInUI(() =>
            {
                // Window.Close raises Closing synchronously, so HandleWindowClosing sees this flag
                // as true during the close; it is reset right after.
                this._viewModelHasRaisedClosing = true;
                if (this.View != null)
                {
                    this.CloseView();
                }

                this._viewModelHasRaisedClosing = false;
            }, DispatcherPriority.Send);
        }

        private void HandleInvokeInUI(object sender, InvokeInUIEventArgs e)
        {
            // Action iegal wo er aufgerufen wird in den MainThread ziehen
            Action action;

            // Without a message handler the action runs as given; with one, it is wrapped so
            // matching window messages are swallowed while it runs.
            if (e.IgnoreWindowsMessagesWhileExecuting == null)
            {
                action = e.Action;
            }
            else
            {
                action = this.CreateIgnoreWindowMessagesWhileExecutingWrapper(e.Action, e.IgnoreWindowsMessagesWhileExecuting);
            }

            // Synchronous: the view model's caller waits until the action has finished on the UI
            // thread.
            this.InvokeInUI(action, e.DispatcherPriority);
        }

        private void HandleBeginInvokeInUI(object sender, InvokeInUIEventArgs e)
        {
            // Action iegal wo er aufgerufen wird in den MainThread ziehen
            Action action;

            if (e.IgnoreWindowsMessagesWhileExecuting == null)
            {
                action = e.Action;
            }
            else
            {
                action = this.CreateIgnoreWindowMessagesWhileExecutingWrapper(e.Action, e.IgnoreWindowsMessagesWhileExecuting);
            }

            // The operation is written back into the event args so the view model that raised the
            // event can await or inspect it.
            e.BeginInvokeDispatcherOperation = this.BeginInvokeInUI(action, e.DispatcherPriority);
        }

        /// <summary>
        /// Erstellt eine Aktion für den Dispatcher, welche er ausführen kann. Der IgnoreWindowsMessageHandler kann WindowsMessages
        /// unterdrücken, die während der Ausführung der ausführbaren Aktion gesendet worden sind.
        /// </summary>
        /// <returns>Eine ausführbare Aktion, an ein Dispatcher zur Ausführung in der ui übergeben werden kann.</returns>
        private Action CreateIgnoreWindowMessagesWhileExecutingWrapper(Action action, IgnoreWindowsMessageHandler ignoreWindowsMessageHandler)
        {
            // The host window is looked up when the action runs, not when the wrapper is created,
            // so View must be non-null at that time.
            return () =>
                {
                    // erst MainWindow ermitteln
                    var hostWindow = this.View.GetTopLevelParent<Window>();
                    if (hostWindow != null)
                    {
                        var source = HwndSource.FromHwnd(new WindowInteropHelper(hostWindow).Handle);
                        HwndSourceHook hook = (IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
                            {
                                // The handler decides per message; setting handled to true stops
                                // further processing of that message while the action runs.
                                if (ignoreWindowsMessageHandler(msg, wParam, lParam))
                                {
                                    handled = true;
                                }

                                return IntPtr.Zero;
                            };
                        // The hook exists only while the action runs; finally removes it even if
                        // the action throws.
                        source.AddHook(hook);

                        try
                        {
                            // Aktion ausführen
                            action();
                        }
                        finally
                        {
                            // Hook wegmachen
                            source.RemoveHook(hook);
                        }
                    }
                    else
                    {
                        // Aktion ausführen, ohne Hook
                        action();
                    }
                };
        }

        #endregion Life Cycle

        #region Offener Handler-Imp (nicht entfernen, gibt Einsichten in das Framework)

        #region Anzeigen von ViewModels

        private VELVAVIK.Framework.WPF.Controls.IPopupOrWindowDialogContainer GetBlackDialogOverlayContainerByNumberOfPopupOverlayHierarchies(FrameworkElement owner, int numberOfPopupOverlayHierarchies)
        {
            // Starts at the owner if it is a container, else at its nearest container ancestor.
            // The loop then climbs numberOfPopupOverlayHierarchies - 1 more levels and stops at
            // the outermost one. Example: with 3 requested but only two containers above the
            // owner, the outermost found is returned; 1 or less returns the first.
            var blackOverlayContainer = owner as VELVAVIK.Framework.WPF.Controls.IPopupOrWindowDialogContainer ?? owner.GetParentElement<VELVAVIK.Framework.WPF.Controls.IPopupOrWindowDialogContainer>();

            // Anzahl der Hierarchie (Popups oder HierarchieOverlay-Windows)
            for (int x = 1; blackOverlayContainer != null && x < numberOfPopupOverlayHierarchies; x++)
            {
                var parentBlackOverlayContainer = (blackOverlayContainer as DependencyObject).GetParentElement<VELVAVIK.Framework.WPF.Controls.IPopupOrWindowDialogContainer>();
                if (parentBlackOverlayContainer == null)
                {
                    break;
                }
                blackOverlayContainer = parentBlackOverlayContainer;
            }

            return blackOverlayContainer;
        }

        private VELVAVIK.Framework.WPF.Controls.IBlackDialogOverlayContainer GetBlackDialogOverlayContainerByWindow(Window window)
        {
            // A window that is itself the container is returned without searching its visual tree.
            if (window is VELVAVIK.Framework.WPF.Controls.IBlackDialogOverlayContainer)
            {
                return (VELVAVIK.Framework.WPF.Controls.IBlackDialogOverlayContainer)window;
            }

            // mit einem BFS im VisualTree nach bestimmtem Container suchen, der DIALOG angezeigt werden kann
            var overlayControl = window.FindChildControlElementInVisualTreeHierachySearch<VELVAVIK.Framework.WPF.Controls.IBlackDialogOverlayContainer>();

            return overlayControl;
        }
        #endregion Anzeigen von ViewModels

        #region Schließen einer View
        /// <summary>
        /// Close aufgeführt von View
        /// </summary>
        /// <remarks>keine "Close"-Methode mehr, da es von FrameworkElement/Application ein "Close"-besitzt</remarks>
        public virtual void CloseView()
        {
            // Checks in order: Window, PopupDialog view, PopupDialog parent, then the view or an
            // ancestor Adorner, which is removed from its AdornerLayer. InvalidOperationException
            // from Window.Close is swallowed. View must not be null because View.Parent is read.
            if (this.View is Window)
            {
                try
                {
                    ((Window)this.View).Close();
                }
                catch (InvalidOperationException)
                {
                }
            }
            else if (this.View is PopupDialog)
            {
                ((PopupDialog)this.View).Close();
            }
            else if (this.View.Parent is PopupDialog)
            {
                ((PopupDialog)this.View.Parent).Close();
            }
            else if (this.View is Adorner || View.GetParentElement<Adorner>() != null)
            {
                // The view itself is preferred when it is the Adorner; otherwise the nearest
                // Adorner ancestor is used.
                var adorner = (this.View as Adorner) ?? View.GetParentElement<Adorner>();
                var adornerLayer = adorner.GetParentElement<AdornerLayer>();
                adornerLayer.Remove(adorner);
            }

            // Set for every non-Window view, even when none of the branches above closed anything.
            if (!(this.View is Window))
            {
                // merken, dass Popup bzw. Adorner geschlossen wurde
                this._isPopupOrAdornerClosed = true;
            }
        }
        #endregion Schließen einer View

        public bool IsFocusWithinView()
        {
            // True when keyboard focus is on the view or any of its descendants; View must not be
            // null.
            return this.View.IsKeyboardFocusWithin;
        }

        private Type GetVELVAVIKWindowType(Type viewType)
        {
            // Walks the base type chain and compares full type names. It returns the matching base
            // type itself, not viewType, or null if none matches.
            for (var type = viewType; type != null; type = type.BaseType)
            {
                if (type.FullName.Equals("VELVAVIK.Core.WPF.SharedUI.Controls.VELVAVIKWindow"))
                {
                    return type;
                }
            }

            return null;
        }

        #endregion Offener Handler-Imp (nicht entfernen, gibt Einsichten in das Framework)

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // Forwards disposal to the view model. If it raises Disposing during this call,
            // ViewModel_Disposing then disposes the components and extensions.
            this.ViewModel.Dispose();
        }

        #endregion IDisposable Members
    }
}
