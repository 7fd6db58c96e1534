/*
 * Declares a serializable exception with no state of its own; its constructors forward to
 * Exception, and the protected one lets the binary serializer rebuild it.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    public class PlanningException : Exception
    {
        #region Constructors
        public PlanningException()
        {
        }

        public PlanningException(string message) : base(message)
        {
        }

        public PlanningException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected PlanningException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
