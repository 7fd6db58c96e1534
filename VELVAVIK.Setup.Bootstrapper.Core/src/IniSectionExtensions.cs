/*
 * Produces a new IniSection with the same name, comment and each key's value, so changes to the
 * copy leave the source untouched; a null section throws.
 */
using Nini.Ini;
using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	internal static class IniSectionExtensions
	{
		public static IniSection Copy(this IniSection section)
		{
			if (section == null)
				throw new ArgumentNullException(nameof(section));

			var copy = new IniSection(section.Name, section.Comment);
			foreach (string key in section.GetKeys())
			{
				copy.Set(key, section.GetValue(key));
			}

			return copy;
		}
	}
}
