/*
 * Returns the Name of the DisplayAttribute on an enum member, or an empty string when the member
 * has none; combined flag values and undefined values match no member and also yield empty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public static class EnumExtensions
	{
		public static string GetDisplayAttributeName(this Enum value)
		{
			DisplayAttribute displayAttribute = value.GetType()
										 .GetMember(value.ToString())
										 .FirstOrDefault()?
										 .GetCustomAttribute<DisplayAttribute>(true);
			if(displayAttribute != null)
			{
				return displayAttribute.Name;
			}
			else
			{
				return "";
			}

		}
	}
}
