/*
 * Builds a settings object of type T from command-line arguments shaped /name or /name=value. Each
 * name is matched case-insensitively against T's public and non-public instance properties. Only
 * bool and string properties are assigned. Arguments without the prefix, unknown names and other
 * property types are ignored, and a repeated name overwrites the earlier value.
 */
using System;
using System.Linq;
using System.Reflection;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public static class ArgumentsParser
	{
		private const char ARGUMENT_PREFIX = '/';
		private const char NAME_VALUE_DELIMITER = '=';


		public static T Parse<T>(string[] arguments)
			where T : class, new()
		{
			var args = new T();
			var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);

			foreach (string argument in arguments)
			{
				// Any exception while handling one argument is swallowed, so the remaining
				// arguments are still parsed.
				try
				{
					if (!argument.StartsWith(ARGUMENT_PREFIX.ToString()))
						continue;

					// TrimStart removes every leading slash, so "//Quiet" also yields "Quiet"; a
					// bare "/" becomes empty and is skipped.
					string argTrimmed = argument.TrimStart(ARGUMENT_PREFIX);
					if (string.IsNullOrWhiteSpace(argTrimmed))
						continue;

					// Splits at the first '=' only: "/Path=a=b" gives name "Path" and value "a=b",
					// while "/Quiet" gives an empty value.
					string[] split = argTrimmed.Split(new[] { NAME_VALUE_DELIMITER }, 2);
					string name = split[0];
					string value = split.Length > 1 ? split[1] : "";

					PropertyInfo property = properties.FirstOrDefault(p => string.Compare(p.Name, name, ignoreCase: true) == 0);

					if (property == null)
						continue;

					if (property.PropertyType == typeof(bool))
					{
						SetBoolean(args, property, value);
					}
					else if (property.PropertyType == typeof(string))
					{
						SetString(args, property, value);
					}
				}
				catch (Exception)
				{
				}
			}

			return args;
		}


		/// <summary>
		/// Maps "" and "1" to true and "0" to false; any other text, such as "true", leaves the
		/// property unchanged.
		/// </summary>
		private static void SetBoolean(object obj, PropertyInfo property, string value)
		{
			// Standard: Die Eigenschaft enthält kein Wert -> Standardwert
			if (value == "")
			{
				property.SetValue(obj, true);
				return;
			}

			// Wert 1 -> Eigenschaft ohne Wert (true)
			if (value == "1")
			{
				property.SetValue(obj, true);
				return;
			}
		
			// Wert 0 -> false
			if (value == "0")
			{
				property.SetValue(obj, false);
				return;
			}
		}

		private static void SetString(object obj, PropertyInfo property, string value)
		{
			property.SetValue(obj, value);
		}
	}
}
