using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	/// <summary>
	/// Log file written by the Burn engine, read as UTF-8; it never reports an error itself.
	/// </summary>
	public class BurnLogFile : LogFile
	{
		private static readonly Encoding DEFAULT_ENCODING = Encoding.UTF8;

		public BurnLogFile(string path) : base(path, DEFAULT_ENCODING) { }

		public override string GetLastError() => string.Empty;

		public static bool IsCurrentLogFileType(string path)
		{
			// An empty file has no first line and is read as an empty one.
			string firstLine = ReadForwards(path, DEFAULT_ENCODING).FirstOrDefault() ?? string.Empty;

			// Matches a first line such as "[2020-01-31T12:00:00]i001: Burn v".
			return Regex.IsMatch(firstLine, @"\[\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}\]i001: Burn v");
		}
	}
}
