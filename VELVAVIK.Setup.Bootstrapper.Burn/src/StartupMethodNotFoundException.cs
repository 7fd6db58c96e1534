/*
 * Thrown by ApplicationHostFactory.Create when the configured startup method, a public method
 * taking a string[], is not on the host type. The message names the method.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    internal class StartupMethodNotFoundException : Exception
    {
        #region Constructors
        public StartupMethodNotFoundException()
        {
        }

        public StartupMethodNotFoundException(string message) : base(message)
        {
        }

        public StartupMethodNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected StartupMethodNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
