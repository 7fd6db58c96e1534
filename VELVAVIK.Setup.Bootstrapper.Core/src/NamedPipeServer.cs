/*
 * Server end of the message-mode pipe. Start creates a single-instance pipe that denies network
 * logons and lets local users read and write. A background loop then waits for a client, reports
 * its process id through OnClientConnected, reads messages and raises MessageReceived. After a
 * client leaves, the loop disconnects so the next client can connect.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	public class NamedPipeServer : PipeStreamWrapperBase<NamedPipeServerStream>
	{
		public NamedPipeServer(string pipeName)
			: base(pipeName)
		{ }

		protected override NamedPipeServerStream CreateStream()
		{
			// Build up the Access Rule to Deny Network Access to the NamedPipe
			var pipeSecurity = new PipeSecurity();

			// Deny entries take precedence over allow entries in Windows ACLs, so remote callers
			// are refused even if they are also members of Users.
			var denySID = new SecurityIdentifier(WellKnownSidType.NetworkSid, null);
			var denyRule = new PipeAccessRule(denySID, PipeAccessRights.FullControl, AccessControlType.Deny);
			pipeSecurity.AddAccessRule(denyRule);

			var allowSID = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
			var allowRule = new PipeAccessRule(allowSID, PipeAccessRights.ReadWrite, AccessControlType.Allow);
			pipeSecurity.AddAccessRule(allowRule);

			return new NamedPipeServerStream(
				pipeName: PipeName,
				direction: PipeDirection.InOut,
				maxNumberOfServerInstances: 1,
				transmissionMode: PipeTransmissionMode.Message,
				options: PipeOptions.Asynchronous,
				inBufferSize: BUFFER_SIZE,
				outBufferSize: BUFFER_SIZE,
				pipeSecurity: pipeSecurity);
		}

		protected override void ReadFromPipe(CancellationToken token)
		{
			try
			{
				while (Pipe != null && !token.IsCancellationRequested)
				{
					// WaitForConnection blocks this loop until a client arrives, so cancellation
					// is only checked again after the wait ends.
					if (!Pipe.IsConnected)
					{
						// Wait for client connection
						Pipe.WaitForConnection();

						int clientProcessId = GetClientProcessId();
						OnClientConnected(clientProcessId);
					}
					else
					{
						try
						{
							object message = ReadMessage(out MessageType type);
							if (message != null)
								// Fire new message received for protocol
								OnMessageReceived(type, message);

							// Client disconnected - free the pipe for the next client
							if (!Pipe.IsConnected)
								Pipe.Disconnect();
						}
						catch (Exception ex)
						{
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


		/// <summary>
		/// Hook for derived servers; it runs on the read task right after each connection, with 0
		/// when no process id was available.
		/// </summary>
		protected virtual void OnClientConnected(int clientProcessId)
		{ }


		#region Helpers

		/// <summary>
		/// Reads the connected client's process id from the pipe handle, or returns 0 when the pipe
		/// is not connected or the native call fails.
		/// </summary>
		private int GetClientProcessId()
		{
			if (Pipe != null && Pipe.IsConnected)
				if (Native.GetNamedPipeClientProcessId(Pipe.SafePipeHandle.DangerousGetHandle(), out uint processID))
					return Convert.ToInt32(processID);

			return 0;
		}

		#endregion
	}
}
