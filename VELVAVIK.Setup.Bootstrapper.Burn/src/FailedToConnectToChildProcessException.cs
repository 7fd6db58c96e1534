/*
 * Declares a serializable exception whose parameterless constructor supplies a fixed German
 * message, so it can be thrown without text; the other constructors forward their arguments
 * unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    public class FailedToConnectToChildProcessException : Exception
    {
        #region Constructors
        public FailedToConnectToChildProcessException() : base("Die Verbindung zum Kindprozess des Setups konnte nicht hergestellt werden.")
        {
        }

        public FailedToConnectToChildProcessException(string message) : base(message)
        {
        }

        /// <summary>
        /// A caller-supplied message replaces the default text and is kept together with the
        /// wrapped cause.
        /// </summary>
        public FailedToConnectToChildProcessException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected FailedToConnectToChildProcessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
