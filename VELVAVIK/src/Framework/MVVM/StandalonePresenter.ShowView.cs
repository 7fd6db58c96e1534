/*
 * Turns a show request into the matching display path. ShowView switches on the style and writes
 * the outcome back into the event args: DialogResult for a modal dialog and LocalDialogTask for a
 * local dialog. The window and dialog styles get a Window from GetOrCreateWindow and then an owner
 * from SetOwner. A local dialog uses the view itself when it is a window and otherwise falls back
 * to the popup path. Popups are placed into an IPopupOrWindowDialogContainer found from the owner
 * view and take themselves out of it when closed. Each closed handler unsubscribes itself, so it
 * runs once.
 */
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
    /// Shows the view as a window, dialog, local dialog or popup.
    /// </summary>
    public partial class StandalonePresenter
    {
        #region Anzeigen von ViewModels

        /// <summary>
        /// Shows the view in the requested style. ownerView is the view of the view model that asked for it
        /// (or null).
        /// </summary>
        internal void ShowView(DialogOrWindowShowingEventArgs eventArgs, FrameworkElement ownerView)
        {
            // Callers read the result from eventArgs after this returns. For Dialog that happens
            // only after the modal loop ends, while for LocalDialog the task may still be running.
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
            // ownerWindow is null when no loaded owner window was found, even if a handle owner
            // was set from ParentWindowHwnd, and then the overlay and container steps below are
            // skipped.
            var ownerWindow = this.SetOwner(window, eventArgs, ownerView);

            // The owner window is darkened behind the dialog.
            var blackDialogOverlayContainer = ownerWindow != null ? this.GetBlackDialogOverlayContainerByWindow(ownerWindow) : null;
            // VELVAVIK windows are also registered in the owner's dialog container.
            var windowDialogContainer = ownerWindow != null && this.GetVELVAVIKWindowType(window.GetType()) != null
                ? ownerWindow as IPopupOrWindowDialogContainer ?? ownerWindow.FindChildControlElementInVisualTreeHierachySearch<IPopupOrWindowDialogContainer>()
                : null;

            if (blackDialogOverlayContainer != null)
                blackDialogOverlayContainer.IsBlackDialogOverlayVisible = true;
            // Both steps are undone in the finally block, so a dialog that throws still leaves the
            // owner undarkened and unregistered.
            windowDialogContainer?.AddWindowDialog(window);
            try
            {
                // Blocks in a nested message loop until the dialog closes, then returns its
                // DialogResult.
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
        /// A local dialog disables only its owner window, not the whole application. The returned task ends
        /// when the dialog is closed. With UseDispatcherLoopForLocalDialog the call returns only then.
        /// </summary>
        private Task ShowAsLocalDialog(DialogOrWindowShowingEventArgs eventArgs, FrameworkElement ownerView)
        {
            var closedTaskCompletionSource = new TaskCompletionSource<bool>();

            if (this.View is Window)
            {
                var window = (Window)this.View;
                var ownerWindow = this.SetOwner(window, eventArgs, ownerView);
                // Falls back to the raw handle from the args when no WPF owner window was set.
                // IntPtr.Zero means nothing gets disabled.
                IntPtr ownerHwnd = ownerWindow != null ? new WindowInteropHelper(ownerWindow).Handle : eventArgs.ParentWindowHwnd ?? IntPtr.Zero;

                // The owner stays disabled until the Closed handler below re-enables it through
                // the same handle.
                if (ownerHwnd != IntPtr.Zero)
                    EnableWindow(ownerHwnd, false);

                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    // Removes itself so the handler runs only once per show.
                    window.Closed -= closedHandler;
                    if (ownerHwnd != IntPtr.Zero)
                        EnableWindow(ownerHwnd, true);
                    // Brings the owner window back to the front.
                    ownerWindow?.Activate();
                    // TrySetResult tolerates a task that is already completed, where SetResult
                    // would throw.
                    closedTaskCompletionSource.TrySetResult(true);
                };
                window.Closed += closedHandler;

                window.Show();
            }
            else
            {
                // A view that is not a window becomes a popup, which needs ownerView. The task
                // completes when the popup's Close is called.
                var popupDialog = this.ShowAsPopup(eventArgs, ownerView);
                EventHandler closedHandler = null;
                closedHandler = (s, e) =>
                {
                    popupDialog.Closed -= closedHandler;
                    closedTaskCompletionSource.TrySetResult(true);
                };
                popupDialog.Closed += closedHandler;
            }

            // The IsCompleted check skips the nested loop when the dialog already closed during
            // Show, since nothing would then end the frame.
            if (eventArgs.UseDispatcherLoopForLocalDialog && !closedTaskCompletionSource.Task.IsCompleted)
            {
                // Waits as ShowDialog does, while messages are still processed.
                var frame = new DispatcherFrame();
                // The continuation runs through the current synchronization context, and setting
                // Continue to false makes PushFrame return.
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

            // Without an explicit count, one overlay hierarchy level is used.
            var container = this.GetBlackDialogOverlayContainerByNumberOfPopupOverlayHierarchies(ownerView, eventArgs.NumberOfPopupOverlayHierarchies ?? 1);
            if (container == null)
            {
                throw new InvalidOperationException("Es wurde kein Container (IPopupOrWindowDialogContainer) für das Popup gefunden.");
            }

            // Reuses a PopupDialog that is the view or already wraps it, so showing the same view
            // again does not nest a second frame.
            var popupDialog = this.View as PopupDialog ?? (this.View.Parent as PopupDialog) ?? new PopupDialog { Content = this.View };

            EventHandler closedHandler = null;
            closedHandler = (s, e) =>
            {
                popupDialog.Closed -= closedHandler;
                container.RemovePopupDialog(popupDialog);
            };
            popupDialog.Closed += closedHandler;

            // The closed handler above is the only place where the popup is taken out of this
            // container again.
            container.AddPopupDialog(popupDialog);

            return popupDialog;
        }

        /// <summary>
        /// Returns the view as a window. A view that is not a window is put into one.
        /// </summary>
        private Window GetOrCreateWindow()
        {
            if (this.View is Window)
            {
                return (Window)this.View;
            }

            var hostWindow = Window.GetWindow(this.View);
            // The window the view already sits in is reused only when the view is its direct
            // content. A view nested deeper gets a new window.
            if (hostWindow != null && hostWindow.Content == this.View)
            {
                return hostWindow;
            }

            // A new window sizes to the view and centres on its owner, which SetOwner assigns
            // afterwards.
            return new Window
            {
                Content = this.View,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
        }

        /// <summary>
        /// Sets the ownerView's window as the owner, otherwise the window handle from the args. Returns the
        /// owner window.
        /// </summary>
        private Window SetOwner(Window window, DialogOrWindowShowingEventArgs eventArgs, FrameworkElement ownerView)
        {
            var ownerWindow = ownerView as Window ?? (ownerView != null ? Window.GetWindow(ownerView) : null);

            // A window cannot own itself, and only a loaded owner window is used. Any other case
            // falls through to the handle.
            if (ownerWindow != null && ownerWindow != window && ownerWindow.IsLoaded)
            {
                window.Owner = ownerWindow;
                return ownerWindow;
            }

            if (eventArgs.ParentWindowHwnd.HasValue)
            {
                // This sets the owner by handle only. The method still returns null here, so
                // callers treat the window as having no owner window.
                new WindowInteropHelper(window).Owner = eventArgs.ParentWindowHwnd.Value;
            }

            return null;
        }

        #endregion Anzeigen von ViewModels
    }
}
