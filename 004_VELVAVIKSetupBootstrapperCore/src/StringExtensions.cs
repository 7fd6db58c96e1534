using System;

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
	}
}
