/*
 * Error message that carries the stack trace next to the text; XML serialization sends it from the
 * installer to the bootstrapper.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	[Serializable]
	public class MSIError : MSIMessage
	{
		public string StackTrace { get; set; }

		public MSIError() : base() { }

		public MSIError(string message, string stackTrace) : base(message)
		{
			StackTrace = stackTrace;
		}
	}
}
