/*
 * Returns a builder's content reversed character by character, e.g. "abc" becomes "cba"; the
 * builder is unchanged.
 */
using System;
using System.Text;


namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public static class StringBuilderExtension
	{
		public static string ToReversedString(this StringBuilder sb)
		{
			var reversedString = sb.ToString().ToCharArray();
			Array.Reverse(reversedString);
			return new string(reversedString);
		}
	}
}
