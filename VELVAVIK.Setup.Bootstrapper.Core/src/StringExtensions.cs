/*
 * Adds a Contains overload taking a StringComparison, which throws on a null search value, and
 * converts a string into a read-only SecureString built one character at a time.
 */
using System;
using System.Security;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public static class StringExtensions
	{
		public static bool Contains(this string @this, string value, StringComparison comparison)
		{
			if (value == null)
				throw new ArgumentNullException(nameof(value));

			return @this.IndexOf(value, comparison) != -1;
		}

		public static SecureString ToSecureString(this string @this)
		{
			var secureString = new SecureString();
			foreach (char c in @this)
			{
				secureString.AppendChar(c);
			}

			secureString.MakeReadOnly();
			return secureString;
		}
	}
}
