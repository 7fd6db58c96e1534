/*
 * Event data carrying the InstallableItem whose request state was reported as changed.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public class ItemRequestStateChangedEventArgs : EventArgs
	{
		public InstallableItem Item { get; private set; }

		public ItemRequestStateChangedEventArgs(InstallableItem item)
		{
			Item = item;
		}
	}
}
