/*
 * Event data for install progress: the package id, an overall progress value and whether it comes
 * from a rollback, fixed at construction; the empty constructor leaves defaults.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	[Serializable]
	public class InstallProgressChangedEventArgs : EventArgs
	{
		public string PackageId { get; private set; }
		public long OverallProgress { get; private set; }
		public bool IsRollback { get; private set; }


		public InstallProgressChangedEventArgs() { }

		public InstallProgressChangedEventArgs(string packageId, long overallProgress, bool isRollback)
		{
			PackageId = packageId;
			OverallProgress = overallProgress;
			IsRollback = isRollback;
		}
	}
}
