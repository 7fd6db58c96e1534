/*
 * Declares a serializable exception type with no fields of its own; each constructor forwards its
 * arguments to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    public class BurnErrorException : Exception
    {
        #region Constructors
        public BurnErrorException()
        {
        }

        public BurnErrorException(string message) : base(message)
        {
        }

        public BurnErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets the binary serializer rebuild the exception; there is no extra state to read back.
        /// </summary>
        protected BurnErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
