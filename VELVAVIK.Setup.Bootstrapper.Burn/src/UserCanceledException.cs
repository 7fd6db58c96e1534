/*
 * Signals that the user cancelled. BurnExceptionFactory returns it for the install-user-exit
 * status. Besides the message constructors, it has the serialization constructor that
 * [Serializable] exceptions use.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    public class UserCanceledException : Exception
    {
        #region Constructors
        public UserCanceledException()
        {
        }

        public UserCanceledException(string message) : base(message)
        {
        }

        public UserCanceledException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected UserCanceledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
