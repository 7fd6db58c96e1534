/*
 * Declares two event-argument types that each carry one message string set in the constructor, and
 * three exception types with the usual four constructors. Every type is marked Serializable, and
 * each exception also has the protected SerializationInfo constructor that runtime deserialization
 * calls.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    [Serializable]
    public class MsiInfoReceivedEventArgs : EventArgs
    {
        public string Message { get; private set; }

        /// <summary>
        /// Stores the message as given without a null check, so Message can be null.
        /// </summary>
        public MsiInfoReceivedEventArgs(string message)
        {
            Message = message;
        }
    }

    [Serializable]
    public class MsiWarningReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Callers can only read it, since the only assignment is in the constructor.
        /// </summary>
        public string Message { get; private set; }

        public MsiWarningReceivedEventArgs(string message) 
        {
            Message = message;
        }
    }

    [Serializable]
    public class InstallRequirementNotFulfilledException : Exception
    {
        public InstallRequirementNotFulfilledException()
        {
        }

        public InstallRequirementNotFulfilledException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so its stack trace stays reachable after
        /// wrapping.
        /// </summary>
        public InstallRequirementNotFulfilledException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the instance from serialized data by passing it to the base Exception; without
        /// it, deserializing this type fails.
        /// </summary>
        protected InstallRequirementNotFulfilledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class ProcessIsStillRunningException : Exception
    {
        public ProcessIsStillRunningException()
        {
        }

        public ProcessIsStillRunningException(string message) : base(message)
        {
        }

        public ProcessIsStillRunningException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ProcessIsStillRunningException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class RequestStateCannotBeAbsentException : Exception
    {
        public RequestStateCannotBeAbsentException()
        {
        }

        public RequestStateCannotBeAbsentException(string message) : base(message)
        {
        }

        public RequestStateCannotBeAbsentException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected RequestStateCannotBeAbsentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
