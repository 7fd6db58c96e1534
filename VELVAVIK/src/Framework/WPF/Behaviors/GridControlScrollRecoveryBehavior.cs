/*
 * Keeps a DevExpress grid's vertical scroll position and focused row when the object its
 * ItemsSource is bound to gets a new value. A caller passes that bound object, the property name
 * and an action that reassigns the property. SetItemsSourceAndRecoverScrollPosition raises one
 * static event before running the action and completes a task after it. Each attached, enabled
 * behavior receives the event through a weak event manager and checks whether its grid's
 * ItemsSource binding resolves to that object and property. A matching behavior records the offset
 * and focused row handle, waits for the task, and restores both once the dispatcher reaches
 * Background priority.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class GridControlScrollRecoveryBehavior : Behavior<GridControl>
    {
        GridControl _gridControl;

        /// <summary>
        /// Attached property that defaults to true. It is read only in OnAttached, so changing it
        /// later neither subscribes nor unsubscribes the instance.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(GridControlScrollRecoveryBehavior), new UIPropertyMetadata(true));

        /// <summary>
        /// Raise runs the handlers synchronously, so each one records its grid state before the
        /// action replaces the source. SetResult then releases their awaits; if the action throws,
        /// SetResult is not reached and those handlers stay suspended.
        /// </summary>
        public static void SetItemsSourceAndRecoverScrollPosition(System.ComponentModel.INotifyPropertyChanged sourceItem, string propertyName, Action action)
        {
            var itemSourceSetTask = new TaskCompletionSource<object>();
            _scrollRecoveryEventSource.Raise(new ScrollRecoveryEventArgs
            {
                ItemSourceSetTask = itemSourceSetTask,
                SourceItem = sourceItem,
                PropertyName = propertyName
            });
            action();
            itemSourceSetTask.SetResult(null);
        }

        /// <summary>
        /// A single static source shared by every behavior instance, so one call reaches all
        /// attached grids.
        /// </summary>
        private static ScrollRecoveryEventSource _scrollRecoveryEventSource = new ScrollRecoveryEventSource();

        /// <summary>
        /// Handlers are registered through WeakEventManager, so the static source does not keep
        /// behaviors alive. The string must match the event name declared on
        /// ScrollRecoveryEventSource.
        /// </summary>
        private static event EventHandler<ScrollRecoveryEventArgs> ScrollRecovery
        {
            add
            {
                WeakEventManager<ScrollRecoveryEventSource, ScrollRecoveryEventArgs>.AddHandler(_scrollRecoveryEventSource, "ScrollRecovery", value);
            }

            remove
            {
                WeakEventManager<ScrollRecoveryEventSource, ScrollRecoveryEventArgs>.RemoveHandler(_scrollRecoveryEventSource, "ScrollRecovery", value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            _gridControl = AssociatedObject;

            if (GetIsEnabled(_gridControl))
            {
                ScrollRecovery += GridControlScrollRecoveryBehavior_ScrollRecovery;
            }
        }

        /// <summary>
        /// Everything before the first await runs inside Raise, before the caller's action runs,
        /// which is why the offset and focused handle read here are the old values.
        /// </summary>
        private async void GridControlScrollRecoveryBehavior_ScrollRecovery(object sender, ScrollRecoveryEventArgs e)
        {
            var bindingExpression = _gridControl.GetBindingExpression(GridControl.ItemsSourceProperty);
            if (bindingExpression?.ResolvedSource == e.SourceItem &&
                bindingExpression.ResolvedSourcePropertyName.EqualsNullable(e.PropertyName))
            {
                var focusedRowHandle = _gridControl.View.FocusedRowHandle;
                // Null when the presenter is not a ScrollContentPresenter or its content is not a
                // DataPresenter; in that case nothing is restored.
                var scrollInfo = (_gridControl.View.ScrollContentPresenter as ScrollContentPresenter)?.Content is DataPresenter presenter ? presenter.ScrollInfoCore : null;

                if (scrollInfo != null)
                {
                    var verticalOffset = scrollInfo.VerticalScrollInfo.Offset;

                    await e.ItemSourceSetTask.Task;
                    // Background priority lets the grid process the new ItemsSource before the old
                    // offset is forced back.
                    await _gridControl.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                    {
                        scrollInfo.SetVerticalOffsetForce(verticalOffset);

                        // The handle recorded before the change may not exist in the new data.
                        // When GetRow returns null, focus and selection are left untouched.
                        var row = _gridControl.GetRow(focusedRowHandle);
                        if (row != null)
                        {
                            _gridControl.View.MoveFocusedRow(focusedRowHandle);
                            // In multiple-row selection mode the existing selection is not
                            // replaced by the single restored row.
                            if (_gridControl.SelectionMode != MultiSelectMode.MultipleRow)
                            {
                                _gridControl.SelectedItem = row;
                            }
                        }
                    }));
                }
            }
        }

        public static bool GetIsEnabled(GridControl obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(GridControl obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        public class ScrollRecoveryEventSource
        {
            public event EventHandler<ScrollRecoveryEventArgs> ScrollRecovery;

            public void Raise(ScrollRecoveryEventArgs args)
            {
                ScrollRecovery?.Invoke(this, args);
            }
        }

        public class ScrollRecoveryEventArgs : EventArgs
        {
            public System.ComponentModel.INotifyPropertyChanged SourceItem { get; set; }

            public string PropertyName { get; set; }

            public TaskCompletionSource<object> ItemSourceSetTask { get; set; }
        }
    }
}
