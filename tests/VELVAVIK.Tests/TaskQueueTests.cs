/*
 * Checks TaskQueue's queuing modes by running gated async operations that record their start. A
 * TaskCompletionSource keeps the first operation busy so that later calls must wait, be dropped or
 * be cleared. The tests then compare the recorded start order with what each mode should let
 * through.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VELVAVIK.Framework.Threading;
using Xunit;

namespace VELVAVIK.Tests
{
    public class TaskQueueTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        /// <summary>An operation that records its name when it starts and ends when the gate opens.</summary>
        private static Func<Task> Operation(string name, List<string> started, Task gate = null)
        {
            // The lock guards started because operations can continue on pool threads.
            // ConfigureAwait(false) lets the gate's continuation run without a captured context.
            return async () =>
            {
                lock (started)
                    started.Add(name);
                if (gate != null)
                    await gate.ConfigureAwait(false);
            };
        }

        [Fact]
        public void QueueAll_RunsEveryOperationInOrder()
        {
            var queue = new TaskQueue(TaskQueuingMode.QueueAll);
            var started = new List<string>();
            var gate = new TaskCompletionSource<bool>();

            _ = queue.Run(Operation("1", started, gate.Task));
            _ = queue.Run(Operation("2", started));
            var last = queue.Run(Operation("3", started));

            // Right after the three Run calls only 1 has started: it runs at once and holds the
            // queue until the gate opens.
            Assert.Equal(new[] { "1" }, started);
            gate.SetResult(true);
            Assert.True(last.Wait(Timeout));
            Assert.Equal(new[] { "1", "2", "3" }, started);
        }

        [Fact]
        public async Task OnlyIfIdle_DropsAnOperationWhileBusy()
        {
            var queue = new TaskQueue(TaskQueuingMode.OnlyIfIdle);
            var started = new List<string>();
            var gate = new TaskCompletionSource<bool>();

            _ = queue.Run(Operation("1", started, gate.Task));
            var dropped = queue.Run(Operation("2", started));

            gate.SetResult(true);
            // Wait throws for a canceled or faulted task, so this passes only if the dropped call
            // completes normally without starting 2. Once the queue is idle, 3 is accepted.
            Assert.True(dropped.Wait(Timeout));
            await queue.Run(Operation("3", started));
            Assert.Equal(new[] { "1", "3" }, started);
        }

        [Theory]
        [InlineData(TaskQueuingMode.QueueAll)]
        [InlineData(TaskQueuingMode.OnlyFirstAndLast)]
        public void ClearQueue_CancelsTheWaitingOperationAndTheQueueGoesOn(TaskQueuingMode mode)
        {
            var queue = new TaskQueue(mode);
            var started = new List<string>();
            var gate = new TaskCompletionSource<bool>();

            var first = queue.Run(Operation("1", started, gate.Task));
            var waiting = queue.Run(Operation("2", started));
            queue.ClearQueue();

            gate.SetResult(true);
            Assert.True(first.Wait(Timeout));
            // The continuation is waited on instead of the task, because Wait on a canceled task
            // throws. The cleared operation 2 never starts, yet the queue still takes 3
            // afterwards.
            Assert.True(waiting.ContinueWith(t => { }).Wait(Timeout));
            Assert.True(waiting.IsCanceled);

            Assert.True(queue.Run(Operation("3", started)).Wait(Timeout));
            Assert.Equal(new[] { "1", "3" }, started);
        }

        [Fact]
        public void OnlyFirstAndLast_ClearQueueWhileTheWaitingOperationIsTaken_CancelsIt()
        {
            var queue = new TaskQueue(TaskQueuingMode.OnlyFirstAndLast);
            var started = new List<string>();
            var gate = new TaskCompletionSource<bool>();
            // The queue's lock, held here so that ClearQueue runs while the continuation of the first
            // operation waits to take the waiting one.
            var lockObject = typeof(TaskQueue).GetField("_lockObject", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queue);

            var first = queue.Run(Operation("1", started, gate.Task));
            var waiting = queue.Run(Operation("2", started));
            // Inside the lock the first task is still expected to complete. The sleep gives its
            // continuation time to block on the lock. If ClearQueue takes the same lock, it does
            // not block, since C# locks are re-entrant on the owning thread.
            lock (lockObject)
            {
                gate.SetResult(true);
                Assert.True(first.Wait(Timeout));
                Thread.Sleep(200);
                queue.ClearQueue();
            }

            // After the lock is released, the continuation finds the queue cleared, so 2 is
            // canceled and never starts.
            Assert.True(waiting.ContinueWith(t => { }).Wait(Timeout));
            Assert.True(waiting.IsCanceled);
            Assert.Equal(new[] { "1" }, started);
        }

        [Fact]
        public void Run_PassesAFaultToTheReturnedTask()
        {
            var queue = new TaskQueue(TaskQueuingMode.QueueAll);
            var error = new InvalidOperationException("Fehler");

            // new Action picks the void overload of Task.Run, so the inner task faults with error.
            // Flatten below removes any nesting of AggregateException to reach that same object.
            var task = queue.Run(() => Task.Run(new Action(() => throw error)));

            var thrown = Assert.Throws<AggregateException>(() => task.Wait(Timeout));
            Assert.Same(error, thrown.Flatten().InnerException);
        }
    }
}
