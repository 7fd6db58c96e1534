using System;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Base of the classes that handle engine events. Engine callbacks must not throw, so
    /// exceptions are collected here and thrown or reported later on the caller's side.
    /// </summary>
    public abstract class BurnActionEventHandler
    {
        private readonly object _lock = new object();

        /// <summary>
        /// May be null.
        /// </summary>
        protected ILogger _logger;

        /// <summary>
        /// The first exception recorded, or an AggregateException once there is more than one.
        /// </summary>
        public Exception OccurredException { get; private set; }

        protected BurnActionEventHandler(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Runs an event handler body; an exception is logged and recorded instead of reaching
        /// the engine.
        /// </summary>
        protected void SafeBurnEventMethodExecution(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                _logger?.WriteEntry(LogEntryType.Error, ex);
                SetOrAddOccurredException(ex);
            }
        }

        protected void SetOrAddOccurredException(Exception exception)
        {
            lock (_lock)
            {
                if (OccurredException == null)
                {
                    OccurredException = exception;
                }
                else if (OccurredException is AggregateException aggregate)
                {
                    OccurredException = new AggregateException(aggregate.InnerExceptions.Concat(new[] { exception }));
                }
                else
                {
                    OccurredException = new AggregateException(OccurredException, exception);
                }
            }
        }

        protected bool IsErrorOccurred(ResultStatusEventArgs e)
        {
            return !BurnResult.Succeeded(e.Status);
        }
    }
}
