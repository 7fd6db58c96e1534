/*
 * Sends info, warning and error texts from an installer session to the bootstrapper: each message
 * is serialized to single-line XML and posted as a session message whose record holds the tag, and
 * MessageParser reads it back on the other side. MessageType binds each message class to a tag and
 * an installer message type.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public class MessageSender
	{
		protected readonly Session _session;

		public MessageSender(Session session)
		{
			_session = session ?? throw new ArgumentNullException("session");
		}

		public virtual void SendInfo(string message) => SendCore(new MSIInfo(message));

		public virtual void SendWarning(string message) => SendCore(new MSIWarning(message));

		/// <summary>
		/// Only the exception's message and stack trace are sent, not its type or inner exceptions.
		/// </summary>
		public virtual void SendError(Exception ex) => SendCore(new MSIError(ex.Message, ex.StackTrace));

		/// <summary>
		/// Each branch picks the serializer type and the matching tag, so the XML root and the tag
		/// always agree.
		/// </summary>
		private void SendCore(MSIMessage messageObj)
		{
			MessageType msgType = null;
			string msg = null;

			if (messageObj is MSIInfo info)
			{
				msg = SerializeMessageObj(info);
				msgType = MessageType.Info;
			}
			else if (messageObj is MSIWarning warn)
			{
				msg = SerializeMessageObj(warn);
				msgType = MessageType.Warning;
			}
			else if(messageObj is MSIError error)
			{
				msg = SerializeMessageObj(error);
				msgType = MessageType.Error;
			}

			// The serialized XML becomes the record's format string and the tag its first field;
			// the parser checks Data[0] against the tag and deserializes the message text.
			using (var record = new Record(msgType.Tag) { FormatString = msg })
			{
				_session.Message(msgType.WixMessageType, record);
			}
		}

		private string SerializeMessageObj<T>(T message) where T : MSIMessage
		{
			// The serializer is built for the concrete type, so the XML root element names the
			// message class.
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			//https://stackoverflow.com/a/23608561
			XmlWriterSettings settings = new XmlWriterSettings() {		//creates formatting <-- without it = one long string
				Indent = false,											//omits Indentation
				NewLineHandling = NewLineHandling.None					//omits creating new lines
			};

			using (StringWriter textWriter = new StringWriter())
			{
				using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
				{
					serializer.Serialize(xmlWriter, message);
				}

				return textWriter.ToString();
			}
		}
	}

	/// <summary>
	/// The constructor is private, so only the three static instances exist; a tag is matched
	/// against the first data field on the receiving side.
	/// </summary>
	internal class MessageType
	{
		private MessageType(string tag, InstallMessage wixMessageType)
		{
			Tag = tag;
			WixMessageType = wixMessageType;
		}

		internal static MessageType Info { get; private set; } = new MessageType("CustomMsiInfo", InstallMessage.Warning);
		internal static MessageType Warning { get; private set; } = new MessageType("CustomMsiWarning", InstallMessage.Warning);
		internal static MessageType Error { get; private set; } = new MessageType("CustomMsiError", InstallMessage.Error);

		internal string Tag { get; set; }
		internal InstallMessage WixMessageType { get; set; }
	}
}
