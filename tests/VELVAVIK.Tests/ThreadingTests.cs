/*
 * Checks that TaskDispatcher.Invoke blocks until another thread has run its action through
 * DoEvent. It also checks that VELVAVIKTaskFactory reports faults, including those of inner tasks,
 * to its Error event as the original exception.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELVAVIK.Framework.Threading;
using Xunit;

namespace VELVAVIK.Tests
{
    public class TaskDispatcherTests
    {
        [Fact]
        public void Invoke_ReturnsOnlyAfterItsActionRan()
        {
            // A second signal after an action is left over only if Invoke woke between the two,
            // which is a matter of timing, so there are many short actions.
            const int count = 100;
            var dispatcher = new TaskDispatcher();
            var actionsDone = 0;
            var actionsDoneWhenInvokeReturned = new int[count];

            var background = Task.Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    dispatcher.Invoke(() =>
                    {
                        Thread.Sleep(1);
                        actionsDone++;
                    });
                    // The value read here is i + 1 only if Invoke returned after its own action
                    // ran. An early return would record i.
                    actionsDoneWhenInvokeReturned[i] = actionsDone;
                }
            });

            // the thread that runs the actions
            new Thread(() =>
            {
                // The count calls are expected to serve the count Invoke calls. A background
                // thread does not keep the test process alive if a call hangs.
                for (int i = 0; i < count; i++)
                    dispatcher.DoEvent();
            }) { IsBackground = true }.Start();

            Assert.True(background.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(Enumerable.Range(1, count), actionsDoneWhenInvokeReturned);
        }
    }

    public class VELVAVIKTaskFactoryTests
    {
        private static bool IsReported(Func<Exception, Task> start)
        {
            var expected = new InvalidOperationException("Fehler im Task");
            var reported = new ManualResetEventSlim(false);
            VELVAVIKTaskFactory.TaskError handler = (task, exception) =>
            {
                // Reference equality means only the thrown exception itself counts, so a report
                // wrapped in AggregateException would not set the event.
                if (exception == expected)
                    reported.Set();
            };

            VELVAVIKTaskFactory.Instance.Error += handler;
            try
            {
                start(expected);
                return reported.Wait(TimeSpan.FromSeconds(10));
            }
            finally
            {
                // Unsubscribing keeps the handler off the shared Instance for later tests.
                VELVAVIKTaskFactory.Instance.Error -= handler;
            }
        }

        [Fact]
        public void Run_ReportsAFaultUnwrappedToError()
        {
            Assert.True(IsReported(error => VELVAVIKTaskFactory.Instance.Run(new Action(() => throw error))));
        }

        [Fact]
        public void Run_ReportsTheFaultOfAnInnerTask()
        {
            // Run<Task> yields a task whose result is another task. The fault lives in that inner
            // task and is still expected at Error.
            Assert.True(IsReported(error => VELVAVIKTaskFactory.Instance.Run<Task>(() => Task.Run(new Action(() => throw error)))));
        }
    }
}
