using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Ein Prozess, der Dateien eines Pakets in Verwendung hält.
    /// </summary>
    [Serializable]
    public class BlockingProcess
    {
        public int ProcessId { get; private set; }

        public string ProcessName { get; private set; }

        public BlockingProcess(int processId, string processName)
        {
            ProcessId = processId;
            ProcessName = processName;
        }
    }
}
