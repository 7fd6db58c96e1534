/*
 * Keeps the package name in its own field and builds Message from it on each read, so the base
 * Exception gets no message text; the name survives serialization under the key PackageName.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Base of the exceptions about one package; the message is the subclass's template filled
    /// in with the package name.
    /// </summary>
    [Serializable]
    public abstract class PackageException : Exception
    {
        private readonly string _packageName;

        #region Constructors
        protected PackageException() : base() { }

        protected PackageException(string packageName) : base()
        {
            _packageName = packageName;
        }

        /// <summary>
        /// Passes a null message because Message is overridden and computed from ErrorMessage.
        /// </summary>
        protected PackageException(string packageName, Exception innerException) : base(null, innerException)
        {
            _packageName = packageName;
        }

        protected PackageException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the same key that GetObjectData writes; the two must stay in step.
            _packageName = info.GetString(nameof(PackageName));
        }
        #endregion

        #region Properties
        public string PackageName => _packageName;

        protected abstract string ErrorMessage { get; }

        /// <summary>
        /// E.g. template "Paket '{0}'" with name "A" gives "Paket 'A'"; a template without {0}
        /// drops the name.
        /// </summary>
        public override string Message => string.Format(ErrorMessage, _packageName);
        #endregion

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(PackageName), _packageName);
        }
    }
}
