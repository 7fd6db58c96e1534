/*
 * Base type for messages exchanged as XML; parameterless constructors are kept because
 * XmlSerializer needs them.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public abstract class MSIMessage
	{
		public string Message { get; set; }

		public MSIMessage() { }

		public MSIMessage(string message)
		{
			Message = message;
		}
	}

	[Serializable]
	public class MSIInfo : MSIMessage
	{
		public MSIInfo() : base() { }

		public MSIInfo(string message) : base(message) { }
	}
}
