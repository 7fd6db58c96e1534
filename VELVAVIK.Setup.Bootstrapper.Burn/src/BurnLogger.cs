/*
 * Sends ILogger entries to the Burn engine's own log, with error entries at error level and every
 * other entry type at standard level.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;
using System;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public class BurnLogger : ILogger
	{
		private readonly BurnContext _context;

		public BurnLogger(BurnContext context)
		{
			if (context == null) { throw new ArgumentNullException(nameof(context)); }
			_context = context;
		}

		public void WriteEntry(LogEntryType entryType, string message)
		{
			Write(entryType, message);
		}

		/// <summary>
		/// The exception is written in full, with type, message and stack trace, as one message.
		/// </summary>
		public void WriteEntry(LogEntryType entryType, Exception ex)
		{
			Write(entryType, ex.ToString());
		}

		private void Write(LogEntryType entryType, string message)
		{
			var burnLogLevel = entryType == LogEntryType.Error ? LogLevel.Error : LogLevel.Standard;
			_context.BA.Engine.Log(burnLogLevel, message);
		}
	}
}
