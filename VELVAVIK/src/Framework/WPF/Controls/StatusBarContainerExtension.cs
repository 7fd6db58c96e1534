/*
 * Drives a status bar container's saving and loading indicators from asynchronous operations
 * signalled through TaskCompletionSource objects. The counters and loading list used belong to the
 * container's own StatusBarContainerExtension, not necessarily this instance, so several
 * extensions serving one container share one count; when the container has none, nothing is
 * counted and each operation resets the indicator on its own. A save shows Saving, then Saved for
 * three seconds or ValidationError with its messages for ten, then None. A load shows the
 * indicator and a tooltip listing the loading view models until no load remains. Both methods are
 * async void, so callers cannot await them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VELVAVIK.Framework.WPF.Controls
{
    public class StatusBarContainerExtension
    {
        private IStatusBarContainer _statusBarContainer;
        /// <summary>
        /// Pending save and load counts, changed through Interlocked so concurrent increments and
        /// decrements are not lost.
        /// </summary>
        private int _savingCounter, _loadingCounter;
        private object _loadingViewModelsLockObject = new object();
        /// <summary>
        /// Entries for loads in progress, guarded by the lock object above; the same pair may
        /// appear more than once.
        /// </summary>
        private IList<Tuple<INotifyPropertyChanged, string>> _loadingViewModels = new List<Tuple<INotifyPropertyChanged, string>>();

        public StatusBarContainerExtension(IStatusBarContainer container)
        {
            _statusBarContainer = container;
        }

        public async void ShowSavingVisualization(TaskCompletionSource<Tuple<SavingResult, string>> taskCompletionSourceWithValidationMessages)
        {
            // handling only latest save operation in status bar container
            if (_statusBarContainer.StatusBarContainerExtension != null)
                Interlocked.Increment(ref _statusBarContainer.StatusBarContainerExtension._savingCounter);

            // Set before awaiting, so the indicator shows Saving for the whole time the task is
            // pending.
            _statusBarContainer.SavingStatus = SavingStatusVisualization.Saving;
            var taskResult = await taskCompletionSourceWithValidationMessages.Task;
            var result = taskResult.Item1;
            var validationMessages = taskResult.Item2;

            // if more than just 1 save operation is in progress, leave here.
            // we do not want to reset "Saving"-visualization while waiting for result from other parallel save operations. 
            if (_statusBarContainer.StatusBarContainerExtension != null && Interlocked.Decrement(ref _statusBarContainer.StatusBarContainerExtension._savingCounter) > 0)
                return;

            // three seconds wait is ok for saved status.
            // ten seconds for error status.
            if (result == SavingResult.Saved)
            {
                // Reached only when the decrement left zero, so only the last pending save shows
                // its result. Example: two saves start (count 2); the first finishes (1) and
                // returns, leaving Saving; the second finishes (0) and shows its result. Any
                // result other than Saved or ValidationError skips the delay.
                _statusBarContainer.SavingStatus = SavingStatusVisualization.Saved;
                // The delay sleeps on a pool thread, and the rest of the method continues after
                // it.
                await Task.Run(new Action(() => Thread.Sleep(3000)));
            }
            else if (result == SavingResult.ValidationError)
            {
                _statusBarContainer.SavingStatus = SavingStatusVisualization.ValidationError;
                _statusBarContainer.SavingStatusValidationMessages = validationMessages; 
                await Task.Run(new Action(() => Thread.Sleep(10000)));
            }

            // a save started during the display delay keeps its "Saving"-visualization.
            if (_statusBarContainer.StatusBarContainerExtension != null && Volatile.Read(ref _statusBarContainer.StatusBarContainerExtension._savingCounter) > 0)
                return;

            // A save started during the delay raised the count, so this one returns early and
            // leaves that save's Saving display in place.
            _statusBarContainer.SavingStatus = SavingStatusVisualization.None; // reset to None
            _statusBarContainer.SavingStatusValidationMessages = null; // reset to null
        }

        public async void ShowLoadingVisualization(INotifyPropertyChanged loadingViewModel, string viewModelTitle, TaskCompletionSource<bool> taskCompletionSource)
        {
            String loadingVisualizationTooltip;
            // Built once so Remove later finds an equal tuple; Tuple compares its items, so Remove
            // drops one matching entry.
            Tuple<INotifyPropertyChanged, string> viewModelTuple = new Tuple<INotifyPropertyChanged, string>(loadingViewModel, viewModelTitle);
            if (_statusBarContainer.StatusBarContainerExtension != null)
            {
                Interlocked.Increment(ref _statusBarContainer.StatusBarContainerExtension._loadingCounter);
                if (loadingViewModel != null)
                {
                    lock (_statusBarContainer.StatusBarContainerExtension._loadingViewModelsLockObject)
                    {
                        _statusBarContainer.StatusBarContainerExtension._loadingViewModels.Add(viewModelTuple);
                        // The tooltip text is built under the lock from a copy and assigned
                        // outside it.
                        loadingVisualizationTooltip = GetLoadingVisualizationToolTip(_statusBarContainer.StatusBarContainerExtension._loadingViewModels.ToList());
                    }
                    _statusBarContainer.LoadingVisualizationToolTip = loadingVisualizationTooltip;
                }
            }

            _statusBarContainer.ShowLoadingVisualization = true;
            await taskCompletionSource.Task;

            if (_statusBarContainer.StatusBarContainerExtension != null)
            {
                // The decremented value is kept so the hide decision uses this operation's own
                // result.
                int currentLoadingState = Interlocked.Decrement(ref _statusBarContainer.StatusBarContainerExtension._loadingCounter);

                if (loadingViewModel != null)
                {
                    lock (_statusBarContainer.StatusBarContainerExtension._loadingViewModelsLockObject)
                    {
                        _statusBarContainer.StatusBarContainerExtension._loadingViewModels.Remove(viewModelTuple);
                        loadingVisualizationTooltip = GetLoadingVisualizationToolTip(_statusBarContainer.StatusBarContainerExtension._loadingViewModels.ToList());
                    }
                    _statusBarContainer.LoadingVisualizationToolTip = loadingVisualizationTooltip;
                }

                // While other loads remain the indicator stays visible; the tooltip has already
                // been updated to list them.
                if (currentLoadingState > 0)
                    return;
            }

            // Also reached on every completion when the container has no extension.
            _statusBarContainer.ShowLoadingVisualization = false;
        }

        private static String GetLoadingVisualizationToolTip(IList<Tuple<INotifyPropertyChanged, string>> list)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Daten werden geladen:");
            // Distinct drops equal pairs, so one view model loading twice under one title is
            // listed once. Each line shows the title, or the view model's full type name when the
            // title is null or empty; Trim removes the final line break.
            foreach (var tuple in list.Distinct())
            {
                sb.AppendLine("-" + (!String.IsNullOrEmpty(tuple.Item2) ? tuple.Item2 : tuple.Item1?.GetType().ToString())); //Write either the ViewModelTitle or the type of the VM
            }
            return sb.ToString().Trim();
        }
    }
}
