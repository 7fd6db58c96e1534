/*
 * Gives log files a shared base that reads lines from the start or from the end and reports the
 * last error, which each subclass finds in its own format. The file must exist when the object is
 * built. The file is opened lazily on each read and shared for reading and writing, so a log that
 * another process is still writing can be read.
 */
using VELVAVIK.Setup.Bootstrapper.Core.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public abstract class LogFile
	{
		protected readonly string _path;
		protected readonly Encoding _encoding;

		public abstract string GetLastError();

		public LogFile(string path, Encoding encoding)
		{
			if (!File.Exists(path))
			{
				throw new ArgumentNullException(nameof(path));
			}

			_path = path;
			_encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
		}

		/// <summary>
		/// An error text that is empty or only whitespace counts as no error.
		/// </summary>
		public bool HasError(out string lastError)
		{
			lastError = GetLastError();

			return !string.IsNullOrWhiteSpace(lastError);
		}

		public IEnumerable<string> ReadForwards() => ReadForwards(_path, _encoding);

		public IEnumerable<string> ReadBackwards() => ReadBackwards(_path, _encoding);

		/// <summary>
		/// Being an iterator, this opens the file only when enumeration starts and closes it when
		/// enumeration ends or the enumerator is disposed, so a caller that stops early still
		/// releases the file.
		/// </summary>
		protected static IEnumerable<string> ReadForwards(string path, Encoding encoding)
		{
			using (FileStream fs = CreateFileStream(path))
			using (StreamReader sr = CreateStreamReader(fs, encoding))
			{
				string line;
				while ((line = sr.ReadLine()) != null)
				{
					yield return line;
				}
			}
		}

		/// <summary>
		/// The reader gets a factory rather than an open stream, so it opens the file itself at
		/// enumeration time.
		/// </summary>
		protected static IEnumerable<string> ReadBackwards(string path, Encoding encoding) => new ReverseLineReader(() => CreateFileStream(path), encoding);

		private static FileStream CreateFileStream(string path) => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

		private static StreamReader CreateStreamReader(FileStream fs, Encoding encoding) => new StreamReader(fs, encoding);
	}
}
