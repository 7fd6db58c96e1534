/*
 * Reports whether two files hold the same bytes: differing lengths return false at once, otherwise
 * both files are read side by side eight bytes at a time and each block is compared as a 64-bit
 * integer.
 */
using System;
using System.IO;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public static class FileInfoExtensions
	{
		public static bool CompareTo(this FileInfo source, FileInfo target)
		{
			if (source.Length != target.Length)
				return false;

			// The block count rounds up, e.g. a 20-byte file needs ceil(20/8) = 3 reads.
			int iterations = (int) Math.Ceiling((double)source.Length / sizeof(Int64));

			using (FileStream fsSource = source.OpenRead())
			{
				using (FileStream fsTarget = target.OpenRead())
				{
					byte[] sourceBytes = new byte[sizeof(Int64)];
					byte[] targetBytes = new byte[sizeof(Int64)];

					for (int i = 0; i < iterations; i++)
					{
						fsSource.Read(sourceBytes, 0, sizeof(Int64));
						fsTarget.Read(targetBytes, 0, sizeof(Int64));

						if (BitConverter.ToInt64(sourceBytes, 0) != BitConverter.ToInt64(targetBytes, 0))
							return false;
					}
				}
			}

			return true;
		}
	}
}
