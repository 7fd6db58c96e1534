/*
 * Deletes a registry subtree only if it can be opened, returning false without deleting when the
 * subkey is missing and true after the deletion.
 */
using Microsoft.Win32;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public static class RegistryExtensions
	{
		public static bool DeleteSubKeyTreeEx(this RegistryKey registryKey, string subkey, bool throwOnMissingSubKey)
		{
			using (RegistryKey exists = registryKey.OpenSubKey(subkey))
			{
				if (exists == null)
					return false;
			}

			registryKey.DeleteSubKeyTree(subkey, throwOnMissingSubKey);
			return true;
		}
	}
}
