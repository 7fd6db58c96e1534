/*
 * Event data listing the processes that block a package; the process list must not be null, and
 * Result is the only writable property, carrying a handler's answer back.
 */
using System;
using System.Collections.Generic;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	[Serializable]
	public class FilesInUseEventArgs : EventArgs
	{
		public string PackageId { get; }
		public List<BlockingProcess> Processes { get; }
		public FilesInUseResult Result { get; set; }


		public FilesInUseEventArgs(string packageId, List<BlockingProcess> processes)
		{
			PackageId = packageId;
			Processes = processes ?? throw new ArgumentNullException(nameof(processes));
		}
	}
}
