using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Takes either a message or an exception, each with an entry type.
    /// </summary>
    public interface ILogger
    {
        void WriteEntry(LogEntryType entryType, string message);

        void WriteEntry(LogEntryType entryType, Exception ex);
    }
}
