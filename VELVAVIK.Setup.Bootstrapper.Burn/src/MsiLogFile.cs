/*
 * Finds the last error in a UTF-16 installer log by reading it backwards. The first exit-code line
 * met from the end decides the result: success gives no error, and failure starts a further search
 * back for the custom action that returned 1603. The lines written before that action, back to the
 * last entry with the error prefix from MsiLogger, form the error report.
 */
using VELVAVIK.Setup.Bootstrapper.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public class MsiLogFile : LogFile
	{
		private const string ID_EXITCODE_TEXT = "MainEngineThread is returning";
		private const string ID_CA_ERROR_TEXT = "returned actual error code 1603";

		private static readonly Encoding DEFAULT_ENCODING = Encoding.Unicode;

		/// <summary>
		/// Kept after the first parse, so a later call does not read the exit code again but still
		/// searches for the custom action error.
		/// </summary>
		private int? _exitCode;

		public MsiLogFile(string path) : base(path, DEFAULT_ENCODING) { }

		public override string GetLastError()
		{
			using IEnumerator<string> lineEnumerator = ReadBackwards().GetEnumerator();
			while (lineEnumerator.MoveNext())
			{
				string currentLine = lineEnumerator.Current;

				// Exit codes other than success or failure match neither branch, so the scan runs
				// to the file's start and returns an empty string.
				if (!_exitCode.HasValue && currentLine.Contains(ID_EXITCODE_TEXT))
				{
					_exitCode = GetExitCodeByLine(currentLine);
					if (_exitCode == (int)BurnExitCode.Success) { return string.Empty; }
				}
				else if (_exitCode == (int)BurnExitCode.Failure && currentLine.Contains(ID_CA_ERROR_TEXT))
				{
					return GetCustomActionError(lineEnumerator);
				}
			}

			return string.Empty;
		}
		
		/// <summary>
		/// Only the first ten lines are checked; a line such as "MSI (s) (A4:1C) [12:34:56:789]:"
		/// marks an installer log.
		/// </summary>
		public static bool IsFileFromCurrentType(string path)
		{
			var regex = new Regex(@"^MSI \([cs]\) \([A-Z\d]{2}:[A-Z\d]{2}\) \[\d{2}:\d{2}:\d{2}:\d{3}\]:");
			
			int processedLinesNumber = 0;
			foreach (string line in ReadForwards(path, DEFAULT_ENCODING))
			{
				if (regex.IsMatch(line)) { return true; }

				processedLinesNumber++;
				if (processedLinesNumber >= 10) { break; }
			}

			return false;
		}

		/// <summary>
		/// For "... MainEngineThread is returning 1603" the text after the marker is " 1603", which
		/// trims and parses to 1603; anything else after the number makes the parse throw.
		/// </summary>
		private int GetExitCodeByLine(string line)
		{
			int indexStartExitCode = line.IndexOf(ID_EXITCODE_TEXT, StringComparison.OrdinalIgnoreCase) + ID_EXITCODE_TEXT.Length;
			return int.Parse(line.Substring(indexStartExitCode).Trim());
		}

		/// <summary>
		/// Lines are read backwards from the failing action until one starts with the error prefix;
		/// that line is kept, lines carrying the info tag are dropped, and the reversal puts the
		/// heading, then the action name, then the lines in file order.
		/// </summary>
		private string GetCustomActionError(IEnumerator<string> lineEnumerator)
		{
			var handledLines = new List<string>();

			string caName = GetCustomActionNameByLine(lineEnumerator.Current);
			string customMsgPrefix = MsiLogger.GetLogEntryPrefix(LogEntryType.Error);
			bool lastEntryHandled = false;
			while (lineEnumerator.MoveNext() && !lastEntryHandled)
			{
				if (lineEnumerator.Current.StartsWith(customMsgPrefix))
				{
					lastEntryHandled = true;
				}

				if (!lineEnumerator.Current.Contains(MessageType.Info.Tag))
				{
					handledLines.Add(lineEnumerator.Current);
				}
			}
			handledLines.Add($"Aktion: {caName}");
			handledLines.Add("Es ist ein Fehler beim Ausführen der Msi-Datei aufgetreten:\n");
			handledLines.Reverse();

			return string.Join(Environment.NewLine, handledLines);
		}

		/// <summary>
		/// For "CustomAction MyCa returned actual error code 1603" the name lies between the two
		/// markers, " MyCa ", and trims to "MyCa".
		/// </summary>
		private string GetCustomActionNameByLine(string line)
		{
			int indexStartCustomActionName = line.IndexOf("CustomAction") + "CustomAction".Length;
			int indexEndCustomActionName = line.IndexOf(ID_CA_ERROR_TEXT, indexStartCustomActionName);

			return line.Substring(indexStartCustomActionName, indexEndCustomActionName - indexStartCustomActionName).Trim();
		}
	}
}
