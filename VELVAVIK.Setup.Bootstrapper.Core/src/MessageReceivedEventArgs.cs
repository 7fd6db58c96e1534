/*
 * Carries one received pipe message: its type and its content, a string for text messages or the
 * deserialized object for object messages.
 */
using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public class MessageReceivedEventArgs : EventArgs
	{
        public MessageType Type { get; private set; }
        public object Message { get; private set; }


        public MessageReceivedEventArgs(MessageType type, object message)
        {
            Type = type;
            Message = message;
        }
	}
}
