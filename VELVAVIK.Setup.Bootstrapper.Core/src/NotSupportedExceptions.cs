using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    [Serializable]
    public class EnumTypeNotSupportedException : Exception
    {
        public EnumTypeNotSupportedException(string message) : base(message)
        {
        }

        protected EnumTypeNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class DisplayNotSupportedException : Exception
    {
        public DisplayNotSupportedException(string message) : base(message)
        {
        }

        protected DisplayNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class RequestStateNotSupportedException : Exception
    {
        public RequestStateNotSupportedException(string message) : base(message)
        {
        }

        protected RequestStateNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class FeatureStateNotSupportedException : Exception
    {
        public FeatureStateNotSupportedException(string message) : base(message)
        {
        }

        protected FeatureStateNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class InstallStateNotSupportedException : Exception
    {
        public InstallStateNotSupportedException(string message) : base(message)
        {
        }

        protected InstallStateNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
