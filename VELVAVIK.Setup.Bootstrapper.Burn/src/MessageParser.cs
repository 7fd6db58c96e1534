/*
 * Turns Burn event arguments back into message objects when their first data field holds one of
 * the custom tags, by deserializing the XML from the message text. Events that do not match give
 * null.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
	public class MessageParser
	{
		public MSIMessage Parse(ExecuteMsiMessageEventArgs e)
		{
			if (e.Data?.Count > 0)
			{
				var msgType = e.MessageType;

				// Info and Warning share the same installer message type, so only the tag in the
				// first data field tells them apart.
				if ((int)msgType == (int)MessageType.Info.WixMessageType && e.Data[0] == MessageType.Info.Tag)
				{
					return DeserializeMessageObj<MSIInfo>(e.Message);
				}
				else if ((int)msgType == (int)MessageType.Warning.WixMessageType && e.Data[0] == MessageType.Warning.Tag)
				{
					return DeserializeMessageObj<MSIWarning>(e.Message);
				}
			}

			return null;
		}

		public MSIError Parse(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
		{
			// Only Windows Installer errors tagged as a custom error are parsed; all other errors
			// give null.
			bool isCustomError = e.Data?.Count > 0 && e.ErrorType == ErrorType.WindowsInstaller && e.Data[0] == MessageType.Error.Tag;
			if (isCustomError)
			{
				return DeserializeMessageObj<MSIError>(e.ErrorMessage);
			}

			return null;
		}

		private T DeserializeMessageObj<T>(string message) where T : MSIMessage
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			using (var reader = new StringReader(message))
			{
				using (var xmlReader = XmlReader.Create(reader))
				{
					return (T)serializer.Deserialize(xmlReader);
				}
			}
		}
	}
}
