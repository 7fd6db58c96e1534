using System;
using System.Reflection;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(VELVAVIK.Setup.Bootstrapper.Burn.BurnBootstrapperApplication))]

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// The class Burn loads: BootstrapperCore.config's wix.bootstrapper/host section names this
    /// assembly and the assembly attribute above names this class. Run hands over to the host
    /// that the app host section and the host assembly's AppHostAttribute name.
    /// </summary>
    public class BurnBootstrapperApplication : BootstrapperApplication
    {
        private readonly ManualResetEventSlim _hostFinished = new ManualResetEventSlim(false);
        private BurnContext _context;

        /// <summary>
        /// Runs the host's startup method with the command-line arguments and ends the engine with
        /// the exit code the host left in the context. A host that cannot be started, throws or
        /// whose mutex another setup holds ends with Failure.
        /// </summary>
        protected override void Run()
        {
            _context = new BurnContext(this);
            try
            {
                // name=value arguments override the bundle's OVERRIDABLE_ variables before the host starts.
                string[] args = Command.GetCommandLineArgs();
                new OverridableVariableService(_context).SetVariableValues(args);

                MethodInfo startupMethod;
                string mutexName;
                var host = new ApplicationHostFactory().Create(_context, out startupMethod, out mutexName);

                // One setup at a time: the host's mutex is held while its startup method runs.
                using (var mutex = new Mutex(false, mutexName))
                {
                    if (!mutex.WaitOne(0))
                    {
                        Engine.Log(LogLevel.Error, "Another setup is running (mutex " + mutexName + ").");
                        _context.ExitCode = BurnExitCode.Failure;
                    }
                    else
                    {
                        try
                        {
                            startupMethod.Invoke(host, new object[] { args });
                        }
                        finally
                        {
                            mutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Engine.Log(LogLevel.Error, ex.ToString());
                _context.ExitCode = BurnExitCode.Failure;
            }
            finally
            {
                _hostFinished.Set();
            }

            Engine.Quit((int)_context.ExitCode);
        }

        /// <summary>
        /// Burn restarts the machine only if ApplyComplete is answered with Restart, but the UI asks
        /// the user about a restart later, when it closes. So the answer is held back until the
        /// host has returned; Burn handles Quit only after this answer.
        /// </summary>
        protected override void OnApplyComplete(ApplyCompleteEventArgs args)
        {
            base.OnApplyComplete(args);

            _hostFinished.Wait();
            if (_context.Restart)
            {
                args.Result = Result.Restart;
            }
        }
    }
}
