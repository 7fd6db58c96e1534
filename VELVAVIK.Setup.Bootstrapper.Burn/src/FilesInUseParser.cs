/*
 * Turns the files-in-use entries reported during an install into BlockingProcess records for
 * processes that are still running. Each entry gives a process id, either parsed as a whole or
 * taken from a "(Process Id: N)" fragment. The ids are deduplicated, checked against the current
 * process list, and dropped when no live process has them.
 */
using VELVAVIK.Setup.Bootstrapper.Core;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public class FilesInUseParser
    {
        public List<BlockingProcess> ExtractBlockingProcessesInfos(IList<string> fileInfosInUse)
        {
            var pIds = new List<int>();

            foreach (var f in fileInfosInUse)
            {
                int pId;
                bool success = int.TryParse(f, out pId);
                if (!success)
                {
                    //file is in use format is different under Windows7 or XP.
                    //The next two lines extracts the processId without regard of the OS
                    var m = new Regex(@"\(Process Id: \d{1,6}\)").Match(f);
                    if (m != null && m.Success)
                    {
                        // For "app.exe (Process Id: 1234)" the first match gives "(Process Id:
                        // 1234)" and the digit match gives 1234.
                        pId = int.Parse(new Regex(@"\d{1,6}").Match(m.Value).Value);
                    }
                }
                // An entry with no id that can be parsed leaves pId at zero and is skipped, as are
                // zero and negative numbers.
                if (pId > 0)
                {
                    pIds.Add(pId);
                }
            }

            //distinct
            var result = new List<BlockingProcess>();

            foreach (var pId in pIds.Distinct())
            {               
                // The process list is read again for each id, so a process that exits in between
                // is simply not reported.
                var process = Process.GetProcesses().FirstOrDefault(p => p.Id == pId);
                if (process != null)
                {
                    result.Add(new BlockingProcess(process.Id, process.ProcessName));
                }
            }

            return result;
        }
    }
}
