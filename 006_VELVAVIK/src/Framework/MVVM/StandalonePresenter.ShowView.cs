using VELVAVIK.Framework.WPF;
using VELVAVIK.Framework.WPF.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Anzeigen der View als Fenster, Dialog, lokaler Dialog oder Popup.
    /// </summary>
    public partial class StandalonePresenter
    {
        #region Anzeigen von ViewModels

        /// <summary>
        /// Zeigt die View in der gewünschten Art an. ownerView ist die View des ViewModels, das die Anzeige angefordert hat (oder null).
        /// </summary>
        internal void ShowView(DialogOrWindowShowingEventArgs eventArgs, FrameworkElement ownerView)
        {
            switch (eventArgs.ShowStyle)
            {
                case ShowStyle.Window:
                    this.ShowAsWindow(eventArgs, ownerView);
                    break;
                case ShowStyle.Dialog:
                    eventArgs.DialogResult = this.ShowAsDialog(eventArgs, ownerView);
                    break;
                case ShowStyle.LocalDialog:
                    eventArgs.LocalDialogTask = this.ShowAsLocalDialog(eventArgs, ownerView);
                    break;
                case ShowStyle.Popup:
                    this.ShowAsPopup(eventArgs, ownerView);
                    break;
                default:
                    throw new NotSupportedException("Die Anzeigeart '" + eventArgs.ShowStyle + "' wird nicht unterstützt.");
            }
        }

        private void ShowAsWindow(DialogOrWindowShowingEventArgs eventArgs, FrameworkElement ownerView)
        {
            var window = this.GetOrCreateWindow();
            this.SetOwner(window, eventArgs, ownerView);

            window.Show();
        }

        private bool? ShowAsDialog(DialogOrWindowShowingEventArgs eventArgs, FrameworkElement ownerView)
        {
            var window = this.GetOrCreateWindow();
            var ownerWindow = this.SetOwner(window, eventArgs, ownerView);

            // hinter dem Dialog wird das Besitzer-Fenster abgedunkelt
            var blackDialogOverlayContainer = ownerWindow != null ? this.GetBlackDialogOverlayContainerByWindow(ownerWindow) : null;
            // VELVAVIK-Fenster werden zusätzlich im Dialog-Container des Besitzers angemeldet
            var windowDialogContainer = ownerWindow != null && this.GetVELVAVIKWindowType(window.GetType()) != null
                ? ownerWindow as IPopupOrWindowDialogContainer ?? ownerWindow.FindChildControlElementInVisualTreeHierachySearch<IPopupOrWindowDialogContainer>()
                : null;

            if (blackDialogOverlayContainer != null)
                blackDialogOverlayContainer.IsBlackDialogOverlayVisible = true;
            windowDialogContainer?.AddWindowDialog(window);
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                windowDialogContainer?.RemoveWindowDialog(window);
                if (blackDialogOverlayContainer != null)
                    blackDialogOverlayContainer.IsBlackDialogOverlayVisible = false;
            }
        }

        /// <summary>
        /// Ein lokaler Dialog sperrt nur sein Besitzer-Fenster, nicht die ganze Anwendung. Die gelieferte Task endet,
        /// wenn der Dialog geschlossen ist. Mit UseDispatcherLoopForLocalDialog kehrt der Aufruf erst danach zurück.
        /// </summary>
        private Task ShowAsLocalDialog(DialogOrWindowShowingEventArgs eventArgs, FrameworkElement ownerView)
        {
            var closedTaskCompletionSource = new TaskCompletionSource<bool>();

            if (this.View is Window)
            {
                var window = (Window)this.View;
                var ownerWindow = this.SetOwner(window, eventArgs, ownerView);
                IntPtr ownerHwnd = ownerWindow != null ? new WindowInteropHelper(ownerWindow).Handle : (IntPtr)(eventArgs.ParentWindowHwnd ?? IntPtr.Zero);

                if (ownerHwnd != IntPtr.Zero)
                    EnableWindow(ownerHwnd, false);

                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    window.Closed -= closedHandler;
                    if (ownerHwnd != IntPtr.Zero)
                        EnableWindow(ownerHwnd, true);
                    // das Besitzer-Fenster wieder nach vorne holen
                    ownerWindow?.Activate();
                    closedTaskCompletionSource.TrySetResult(true);
                };
                window.Closed += closedHandler;

                window.Show();
            }
            else
            {
                var popupDialog = this.ShowAsPopup(eventArgs, ownerView);
                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    popupDialog.Closed -= closedHandler;
                    closedTaskCompletionSource.TrySetResult(true);
                };
                popupDialog.Closed += closedHandler;
            }

            if (eventArgs.UseDispatcherLoopForLocalDialog && !closedTaskCompletionSource.Task.IsCompleted)
            {
                // wie bei ShowDialog wird hier gewartet, wobei die Nachrichten weiter verarbeitet werden
                var frame = new DispatcherFrame();
                closedTaskCompletionSource.Task.ContinueWith(t => frame.Continue = false, TaskScheduler.FromCurrentSynchronizationContext());
                Dispatcher.PushFrame(frame);
            }

            return closedTaskCompletionSource.Task;
        }

        private PopupDialog ShowAsPopup(DialogOrWindowShowingEventArgs eventArgs, FrameworkElement ownerView)
        {
            if (ownerView == null)
            {
                throw new InvalidOperationException("Ein Popup benötigt eine View, in der es angezeigt wird.");
            }

            var container = this.GetBlackDialogOverlayContainerByNumberOfPopupOverlayHierarchies(ownerView, eventArgs.NumberOfPopupOverlayHierarchies ?? 1);
            if (container == null)
            {
                throw new InvalidOperationException("Es wurde kein Container (IPopupOrWindowDialogContainer) für das Popup gefunden.");
            }

            var popupDialog = this.View as PopupDialog ?? (this.View.Parent as PopupDialog) ?? new PopupDialog { Content = this.View };

            EventHandler closedHandler = null;
            closedHandler = (s, e) =>
            {
                popupDialog.Closed -= closedHandler;
                container.RemovePopupDialog(popupDialog);
            };
            popupDialog.Closed += closedHandler;

            container.AddPopupDialog(popupDialog);

            return popupDialog;
        }

        /// <summary>
        /// Liefert die View als Fenster. Eine View, die kein Fenster ist, wird in ein Fenster gelegt.
        /// </summary>
        private Window GetOrCreateWindow()
        {
            if (this.View is Window)
            {
                return (Window)this.View;
            }

            var hostWindow = Window.GetWindow(this.View);
            if (hostWindow != null && hostWindow.Content == this.View)
            {
                return hostWindow;
            }

            return new Window
            {
                Content = this.View,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
        }

        /// <summary>
        /// Setzt das Fenster der ownerView als Besitzer, sonst das Fenster-Handle aus den Argumenten. Liefert das Besitzer-Fenster.
        /// </summary>
        private Window SetOwner(Window window, DialogOrWindowShowingEventArgs eventArgs, FrameworkElement ownerView)
        {
            var ownerWindow = ownerView as Window ?? (ownerView != null ? Window.GetWindow(ownerView) : null);

            if (ownerWindow != null && ownerWindow != window && ownerWindow.IsLoaded)
            {
                window.Owner = ownerWindow;
                return ownerWindow;
            }

            if (eventArgs.ParentWindowHwnd.HasValue)
            {
                new WindowInteropHelper(window).Owner = eventArgs.ParentWindowHwnd.Value;
            }

            return null;
        }

        #endregion Anzeigen von ViewModels
    }
}
