/*
 * Event data for the end of an installation: the result, an optional exception, whether a restart
 * is needed and a status code, fixed by the constructor; the parameterless constructor leaves all
 * defaults.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	[Serializable]
	public class InstallCompletedEventArgs : EventArgs
	{
		public InstallResult Result { get; private set; }
		public Exception Exception { get; private set; }
		public bool RestartRequired { get; private set; }
		public int StatusCode { get; private set; }


		public InstallCompletedEventArgs()
		{ }

		public InstallCompletedEventArgs(InstallResult result, Exception exception, bool restartRequired, int statusCode)
		{
			Result = result;
			Exception = exception;
			RestartRequired = restartRequired;
			StatusCode = statusCode;
		}
	}
}
