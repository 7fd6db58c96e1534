/*
 * Uploads a file to a fixed web service endpoint over HTTPS with MTOM encoding. It first sends a
 * fixed number, the current local time, the file name and the file's MD5 hash as SOAP headers,
 * then streams the file. It returns what the service reports, and exceptions from hashing,
 * connecting or the service are not caught.
 */
using VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService;
using System;
using System.IO;
using System.Net;
using System.ServiceModel;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public static class Upload
	{
		private const string URL = "https://services.vendor.example/FileTransferService/FileTransferService.svc";
		/// <summary>
		/// Static flag that applies the process-wide TLS setting once, on the first upload or
		/// direct call.
		/// </summary>
		private static bool _defaultSecurityProtocolsActivated = false;

		public static bool UploadFile(string file)
		{
			ActivateDefaultSecurityProtocols();
			bool success = false;

			using (FileTransferServiceClient fileTransferClient = new FileTransferServiceClient(CreateBinding(), CreateEndpointAddress()))
			{
				MessageHeader<int> customerNumberHeader = new MessageHeader<int>(999);
				MessageHeader<DateTime> creationDateHeader = new MessageHeader<DateTime>(DateTime.Now);
				MessageHeader<string> fileNameHeader = new MessageHeader<string>(Path.GetFileName(file));
				// The hash is computed before the upload stream opens, so the file is read twice.
				MessageHeader<string> crcCheckSumHeader = new MessageHeader<string>(MD5Helper.ComputeMD5Hash(file));

				// Outgoing headers only apply to calls made while this scope is current, so the
				// UploadFile call must stay inside it.
				using (new OperationContextScope(fileTransferClient.InnerChannel))
				{
					// Create Headers to send
					OperationContext.Current.OutgoingMessageHeaders.Add(customerNumberHeader.GetUntypedHeader("Anwendernummer", "VELVAVIK"));
					OperationContext.Current.OutgoingMessageHeaders.Add(creationDateHeader.GetUntypedHeader("Erstellungsdatum", "VELVAVIK"));
					OperationContext.Current.OutgoingMessageHeaders.Add(fileNameHeader.GetUntypedHeader("Dateiname", "VELVAVIK"));
					OperationContext.Current.OutgoingMessageHeaders.Add(crcCheckSumHeader.GetUntypedHeader("Pruefsumme", "VELVAVIK"));

					using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						success = fileTransferClient.UploadFile(fileStream);
						fileStream.Flush();
					}
				}
			}

			return success;
		}

		public static void ActivateDefaultSecurityProtocols()
		{
			if (!_defaultSecurityProtocolsActivated)
			{
				// Replaces the process-wide ServicePointManager protocols, which affects every
				// later HTTPS connection in the process.
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				_defaultSecurityProtocolsActivated = true;
			}
		}

		private static EndpointAddress CreateEndpointAddress()
		{
			return new EndpointAddress(URL);
		}

		private static BasicHttpBinding CreateBinding()
		{
			return new BasicHttpBinding(BasicHttpSecurityMode.Transport)
			{
				MessageEncoding = WSMessageEncoding.Mtom
			};
		}
	}
}
