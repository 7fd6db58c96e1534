/*
 * Checks that FilesInUseParser reads a process id both as a bare number and inside 'Process Id: n'
 * text. It must skip text without an id and the id 0, and return only one entry when the same
 * running process appears twice.
 */
using System.Diagnostics;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Burn.Tests
{
    public class FilesInUseParserTests
    {
        [Fact]
        public void ExtractBlockingProcessesInfos_ReadsBareAndDescribedIds_OncePerRunningProcess()
        {
            var current = Process.GetCurrentProcess();

            var processes = new FilesInUseParser().ExtractBlockingProcessesInfos(new[]
            {
                current.Id.ToString(),
                $"Setup Tool (Process Id: {current.Id})",
                "Ein Text ohne Prozess",
                "0",
            });

            var process = Assert.Single(processes);
            Assert.Equal(current.Id, process.ProcessId);
            Assert.Equal(current.ProcessName, process.ProcessName);
        }
    }
}
