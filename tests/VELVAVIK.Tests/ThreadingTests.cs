using System;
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
            var dispatcher = new TaskDispatcher();
            var secondActionDone = false;
            var secondActionDoneWhenInvokeReturned = false;

            var background = Task.Run(() =>
            {
                dispatcher.Invoke(() => { });
                dispatcher.Invoke(() =>
                {
                    Thread.Sleep(200);
                    secondActionDone = true;
                });
                secondActionDoneWhenInvokeReturned = secondActionDone;
            });

            // the thread that runs the actions
            dispatcher.DoEvent();
            dispatcher.DoEvent();

            Assert.True(background.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(secondActionDoneWhenInvokeReturned);
        }
    }

    public class VELVAVIKTaskFactoryTests
    {
        private static Exception WaitForError(Func<Exception, Task> start)
        {
            var expected = new InvalidOperationException("Fehler im Task");
            var reported = new TaskCompletionSource<Exception>();
            VELVAVIKTaskFactory.TaskError handler = (task, exception) =>
            {
                if (exception == expected)
                    reported.TrySetResult(exception);
            };

            VELVAVIKTaskFactory.Instance.Error += handler;
            try
            {
                start(expected);
                return reported.Task.Wait(TimeSpan.FromSeconds(10)) ? reported.Task.Result : null;
            }
            finally
            {
                VELVAVIKTaskFactory.Instance.Error -= handler;
            }
        }

        [Fact]
        public void Run_ReportsAFaultUnwrappedToError()
        {
            var reported = WaitForError(error => VELVAVIKTaskFactory.Instance.Run(new Action(() => throw error)));

            Assert.NotNull(reported);
        }

        [Fact]
        public void Run_ReportsTheFaultOfAnInnerTask()
        {
            var reported = WaitForError(error => VELVAVIKTaskFactory.Instance.Run<Task>(() => Task.Run(new Action(() => throw error))));

            Assert.NotNull(reported);
        }
    }
}
