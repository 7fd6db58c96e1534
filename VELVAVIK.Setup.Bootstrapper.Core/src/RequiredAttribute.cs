/*
 * Marks INI-file properties whose key must be present for Validate to pass.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public class RequiredAttribute : Attribute
	{
	}
}
