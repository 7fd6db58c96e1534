/*
 * Event data for a rollback notification; it carries no values.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    [Serializable]
	public class RollbackEventArgs: EventArgs
    {
        public RollbackEventArgs() { }
    }
}
