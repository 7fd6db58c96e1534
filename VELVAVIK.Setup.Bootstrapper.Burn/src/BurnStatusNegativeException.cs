/*
 * Declares a serializable exception whose status constructor turns a failing engine status into a
 * fixed German message; the other constructors forward to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// A failing engine status that no more specific exception describes.
    /// </summary>
    [Serializable]
    public class BurnStatusNegativeException : Exception
    {
        #region Constructors
        public BurnStatusNegativeException()
        {
        }

        /// <summary>
        /// The status is printed as eight hex digits, and a negative int prints as its two's
        /// complement, e.g. -2147024894 gives 0x80070002.
        /// </summary>
        public BurnStatusNegativeException(int status) : base($"Das Setup hat den Fehlerstatus 0x{status:X8} gemeldet.")
        {
        }

        public BurnStatusNegativeException(string message) : base(message)
        {
        }

        public BurnStatusNegativeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected BurnStatusNegativeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
