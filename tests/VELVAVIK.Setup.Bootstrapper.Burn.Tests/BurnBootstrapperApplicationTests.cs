using System;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Burn.Tests
{
    public class BurnBootstrapperApplicationTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartedAsBurnStartsIt_RunsTheConfiguredHost_AndHandsItsExitCodeAndRestartToBurn(bool restart)
        {
            var engine = TestBurn.CreateEngine();
            // Captured inside the host so the test can check that the host got the same
            // bootstrapper application object that Start returned.
            BurnContext hostContext = null;
            TestHost.OnMain = (context, args) =>
            {
                hostContext = context;
                var applied = new ManualResetEventSlim(false);
                context.BA.ApplyComplete += (s, e) => applied.Set();
                context.BA.Engine.Apply(IntPtr.Zero);
                // As the UI does: exit code and restart are decided after Burn has reported
                // ApplyComplete, so its answer must wait for the host.
                Assert.True(applied.Wait(TimeSpan.FromSeconds(20)));
                context.ExitCode = BurnExitCode.UserExit;
                context.Restart = restart;
            };

            var ba = engine.Start(LaunchAction.Install, Display.Full);

            // Assert.True turns a run that does not quit within 20 seconds into a test failure
            // instead of a hang.
            Assert.True(engine.WaitForQuit(TimeSpan.FromSeconds(20)));
            Assert.Same(ba, hostContext.BA);
            Assert.Equal((int)BurnExitCode.UserExit, engine.ExitCode);
            Assert.Equal(restart, engine.RestartInitiated);
        }

        [Fact]
        public void HostThatThrows_EndsWithFailure()
        {
            var engine = TestBurn.CreateEngine();
            // Main throws instead of setting an exit code, and the exception is expected to become
            // a Failure exit code rather than escape the engine.
            TestHost.OnMain = (context, args) => throw new InvalidOperationException("kaputt");

            engine.Start(LaunchAction.Install, Display.Full);

            Assert.True(engine.WaitForQuit(TimeSpan.FromSeconds(20)));
            Assert.Equal((int)BurnExitCode.Failure, engine.ExitCode);
        }

        [Fact]
        public void SecondSetupWhileTheFirstRuns_EndsWithFailure_WithoutStartingItsHost()
        {
            // Both engines live in one process, so the second setup starts while the first host is
            // still blocked in Main.
            var first = TestBurn.CreateEngine();
            var second = TestBurn.CreateEngine();
            var started = new ManualResetEventSlim(false);
            var release = new ManualResetEventSlim(false);
            int mainCalls = 0;
            TestHost.OnMain = (context, args) =>
            {
                // Counted with Interlocked because the hosts may run on different threads. The
                // count must end at 1 to show that the second setup never reached Main.
                Interlocked.Increment(ref mainCalls);
                started.Set();
                // Keeps the first host inside Main until the second engine has quit, so the two
                // setups really overlap.
                release.Wait(TimeSpan.FromSeconds(20));
                context.ExitCode = BurnExitCode.UserExit;
            };

            first.Start(LaunchAction.Install, Display.Full);
            Assert.True(started.Wait(TimeSpan.FromSeconds(20)));
            second.Start(LaunchAction.Install, Display.Full);
            Assert.True(second.WaitForQuit(TimeSpan.FromSeconds(20)));
            // Released only after the second engine has finished, so the first one can still end
            // with its own UserExit code.
            release.Set();

            Assert.True(first.WaitForQuit(TimeSpan.FromSeconds(20)));
            Assert.Equal((int)BurnExitCode.Failure, second.ExitCode);
            Assert.Equal(1, mainCalls);
            Assert.Equal((int)BurnExitCode.UserExit, first.ExitCode);
        }
    }
}
