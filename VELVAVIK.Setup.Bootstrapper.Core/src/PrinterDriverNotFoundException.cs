/*
 * Exception naming the printer whose driver was not found. PrinterName survives serialization
 * because it is written and read under the same "PrinterName" key, and the name-only constructor
 * sets no message.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
	[Serializable]
	public class PrinterDriverNotFoundException : Exception
	{
		public string PrinterName { get; private set; }


		public PrinterDriverNotFoundException()
		{
		}
		
		public PrinterDriverNotFoundException(string printerName)
		{
			PrinterName = printerName;
		}

		/// <summary>
		/// Must read the key GetObjectData writes; a missing key makes deserialization throw.
		/// </summary>
		protected PrinterDriverNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null)
				throw new ArgumentNullException(nameof(info));

			PrinterName = info.GetString("PrinterName");
		}


		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("PrinterName", PrinterName);
		}
	}
}
