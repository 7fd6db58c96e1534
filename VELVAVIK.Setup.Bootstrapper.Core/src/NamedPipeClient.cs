/*
 * Client end of the message-mode pipe: Start connects to the named pipe on the local machine, and
 * a background loop reads each message and raises MessageReceived.
 */
using System;
using System.IO.Pipes;
using System.Threading;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public class NamedPipeClient : PipeStreamWrapperBase<NamedPipeClientStream>
	{
		/// <summary>
		/// Milliseconds Connect waits for the server before throwing TimeoutException; one minute
		/// unless the second constructor sets another value.
		/// </summary>
		private int _connectionTimeout = 60000;


		public NamedPipeClient(string pipeName)
			: base(pipeName)
		{ }

		public NamedPipeClient(string pipeName, int connectionTimeout)
			: base(pipeName)
		{
			_connectionTimeout = connectionTimeout;
		}

		protected override NamedPipeClientStream CreateStream()
		{
			var client = new NamedPipeClientStream(
				serverName: ".",
				pipeName: PipeName,
				direction: PipeDirection.InOut,
				options: PipeOptions.Asynchronous);

			client.Connect(_connectionTimeout);
			// Message read mode can only be set on a connected pipe, so it must follow Connect.
			client.ReadMode = PipeTransmissionMode.Message;

			return client;
		}

		protected override void ReadFromPipe(CancellationToken token)
		{
			try
			{
				while (Pipe != null && !token.IsCancellationRequested)
				{
					if (Pipe.IsConnected)
					{
						try
						{
							object message = ReadMessage(out MessageType type);
							if (message != null)
								OnMessageReceived(type, message);
						}
						catch (Exception ex)
						{
							// An error in one read is logged and the loop keeps going; only an
							// error outside this block ends the loop.
							LogException(ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}
	}
}
