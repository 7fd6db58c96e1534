/*
 * Shared base for the pipe client and server: subclasses create the stream and run the read loop,
 * while this class owns the cancellation source, the encodings and the wire protocol. Each message
 * is one type byte followed by a payload, either UTF-8 text or a BinaryFormatter graph whose types
 * MessageTypeBinder restricts. Start must run before Write or Stop. MessageReceived is raised on
 * the background read task, not on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	/// <summary>
	/// Synchrone Kommunikationsbasis als Client oder Server
	/// </summary>
	public abstract class PipeStreamWrapperBase<T> : IDisposable where T : PipeStream
	{
		/// <summary>
		/// Size of each read chunk and of the server's pipe buffers; longer messages are read in
		/// several chunks.
		/// </summary>
		protected const int BUFFER_SIZE = 4096;

		protected CancellationTokenSource _cts;
		private Encoding _textMessageEncoding;
		protected BinaryFormatter _serializer;
		private bool disposed;


		public PipeStreamWrapperBase(string pipeName)
		{
			if (string.IsNullOrWhiteSpace(pipeName))
				throw new ArgumentNullException(nameof(pipeName));

			PipeName = pipeName;
			_textMessageEncoding = Encoding.UTF8;
			_serializer = new BinaryFormatter { Binder = new MessageTypeBinder() };
		}


		#region Events

		public event EventHandler<MessageReceivedEventArgs> MessageReceived;

		#endregion

		#region Pipe Control

		public string PipeName { get; private set; }

		protected T Pipe { get; set; }

		/// <summary>
		/// Creates the stream first, which for the client blocks until connected, then starts the
		/// read loop on a task with a fresh cancellation token.
		/// </summary>
		public void Start()
		{
			Pipe = CreateStream();

			// Initialize Cancelation Token
			_cts = new CancellationTokenSource();

			// Initialize Task on Pipe
			Task.Factory.StartNew(() => ReadFromPipe(_cts.Token));
		}

		/// <summary>
		/// Cancels the read loop and disposes the pipe; both are only set by Start, which must have
		/// run first.
		/// </summary>
		public void Stop()
		{
			_cts.Cancel();
			Pipe.Dispose();
		}

		protected abstract T CreateStream();

		protected abstract void ReadFromPipe(CancellationToken token);

		#endregion

		#region Write

		public void Write(string message)
		{
			byte[] data = _textMessageEncoding.GetBytes(message);
			Write(MessageType.Text, data);
		}

		public void Write(object obj)
		{
			using (var stream = new MemoryStream())
			{
				_serializer.Serialize(stream, obj);
				Write(MessageType.Object, stream.ToArray());
			}
		}

		/// <summary>
		/// Sends nothing, without error, when the pipe is not connected or not writable; the type
		/// byte and the payload are written by separate calls.
		/// </summary>
		private void Write(MessageType type, byte[] data)
		{
			if (Pipe.IsConnected)
			{
				if (Pipe.CanWrite)
				{
					// Protokoll:
					// 1. Byte -> Message Type
					Pipe.WriteByte((byte)type);

					Pipe.Write(data, 0, data.Length);

					Pipe.Flush();
				}
			}
		}

		#endregion

		#region Read

		protected virtual void OnMessageReceived(MessageType type, object message)
		{
			MessageReceived?.Invoke(this, new MessageReceivedEventArgs(type, message));
		}

		/// <summary>
		/// Reads the type byte, then copies payload chunks until the pipe reports the message
		/// complete. An empty payload returns null, which the read loops skip, and an unknown type
		/// also returns null.
		/// </summary>
		protected object ReadMessage(out MessageType type)
		{
			var msgData = new byte[BUFFER_SIZE];

			// 1. Byte -> Message Type
			type = (MessageType)Pipe.ReadByte();

			using (var ms = new MemoryStream())
			{
				// Lese Message bis zum ende
				do
					ms.Write(msgData, 0, Pipe.Read(msgData, 0, msgData.Length));
				while (!Pipe.IsMessageComplete);

				if (ms.Length <= 0)
					return null;

				// Konvertiere Message zum inhale
				switch (type)
				{
					case MessageType.Text:
						return _textMessageEncoding.GetString(ms.ToArray());

					case MessageType.Object:
						// Rewinds to the start, because writing the chunks left the position at
						// the end.
						ms.Seek(0, SeekOrigin.Begin);
						return _serializer.Deserialize(ms);

					default:
						return null;
				}
			}
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Lässt beim Lesen von Objekt-Nachrichten nur die Typen zu, die über die Pipe gesendet werden:
		/// Typen dieser Bibliothek, Exceptions, einfache Werte sowie Arrays und Listen davon.
		/// </summary>
		private sealed class MessageTypeBinder : SerializationBinder
		{
			private static readonly Type[] SIMPLE_TYPES = { typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Guid) };
			// Typ von Exception.Data
			private static readonly Type EXCEPTION_DATA_TYPE = typeof(Exception).Assembly.GetType("System.Collections.ListDictionaryInternal");

			/// <summary>
			/// Resolves each type named in the serialized stream. An unresolvable name throws, and
			/// any type IsAllowed rejects throws SerializationException, which aborts Deserialize.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType($"{typeName}, {assemblyName}", throwOnError: true);
				if (!IsAllowed(type))
					throw new SerializationException($"Der Typ '{typeName}' ist in einer Pipe-Nachricht nicht erlaubt.");

				return type;
			}

			/// <summary>
			/// Arrays are judged by their element type and generics only as List&lt;T&gt; of
			/// allowed arguments, so List&lt;int[]&gt; passes while Dictionary&lt;string,int&gt; is
			/// rejected.
			/// </summary>
			private static bool IsAllowed(Type type)
			{
				if (type.IsArray)
					return IsAllowed(type.GetElementType());

				if (type.IsGenericType)
					return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsAllowed);

				return type.IsPrimitive
					|| type.IsEnum
					|| SIMPLE_TYPES.Contains(type)
					|| typeof(Exception).IsAssignableFrom(type)
					|| (type.DeclaringType ?? type) == EXCEPTION_DATA_TYPE
					|| type.Assembly == typeof(MessageTypeBinder).Assembly;
			}
		}

		#endregion

		#region Misc

		protected virtual void LogException(Exception ex)
		{
		}

		#endregion

		#region IDisposable

		/// <summary>
		/// The disposed flag makes repeated calls do nothing; disposing the token source does not
		/// cancel the read task.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					_cts?.Dispose();
					Pipe?.Dispose();
				}

				disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}

		#endregion
	}
}
