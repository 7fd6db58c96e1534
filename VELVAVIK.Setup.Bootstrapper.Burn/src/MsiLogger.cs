/*
 * Writes prefixed entries into the installer session's log; the prefix marks the entries this code
 * wrote.
 */
using Microsoft.Deployment.WindowsInstaller;
using VELVAVIK.Setup.Bootstrapper.Core;
using System;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public sealed class MsiLogger : ILogger
	{
		private const string LOG_ENTRY_PREFIX = "VELVAVIK";

		private readonly Session _session;

		public MsiLogger(Session session)
		{
			_session = session ?? throw new ArgumentNullException("session");
		}

		public void WriteEntry(LogEntryType entryType, string message)
		{
			string logMessage = $"{GetLogEntryPrefix(entryType)}{message}";
			_session.Log(logMessage);
		}

		/// <summary>
		/// A null exception is logged as an empty message with the prefix.
		/// </summary>
		public void WriteEntry(LogEntryType entryType, Exception ex)
		{
			string exMessage = ex == null ? "" : ex.ToString();
			WriteEntry(entryType, exMessage);
		}

		/// <summary>
		/// Yields e.g. "VELVAVIK Error: "; MsiLogFile depends on this exact form to find custom
		/// error lines.
		/// </summary>
		public static string GetLogEntryPrefix(LogEntryType entryType)
		{
			return $"{LOG_ENTRY_PREFIX} {entryType.ToString()}: ";
		}
	}
}
