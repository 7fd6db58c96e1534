using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// An error a custom action sent through MessageSender; it carries the custom action's own
    /// stack trace.
    /// </summary>
    [Serializable]
    public class MSIException : Exception
    {
        private readonly string _stackTrace;

        #region Constructors
        public MSIException()
        {
        }

        public MSIException(string message) : base(message)
        {
        }

        public MSIException(string message, string stackTrace) : base(message)
        {
            _stackTrace = stackTrace;
        }

        public MSIException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected MSIException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _stackTrace = info.GetString(nameof(_stackTrace));
        }
        #endregion

        /// <summary>
        /// The stack trace of the custom action, where the error was thrown.
        /// </summary>
        public override string StackTrace => _stackTrace ?? base.StackTrace;

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(_stackTrace), _stackTrace);
        }
    }
}
