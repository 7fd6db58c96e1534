/*
 * Exception for a package whose source cannot be found. BurnExceptionFactory creates it for the
 * file-not-found status, passing the package display name or id.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    public class SourceNotFoundException : PackageException
    {
        #region Constructors
        public SourceNotFoundException() : base() { }

        public SourceNotFoundException(string packageName) : base(packageName) { }

        public SourceNotFoundException(string packageName, Exception innerException) : base(packageName, innerException) { }

        protected SourceNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Properties
        /// <summary>
        /// Message template whose {0} placeholder is for the package name. The German text says the
        /// source for the package could not be found.
        /// </summary>
        protected override string ErrorMessage => "Die Quelle für das Paket '{0}' konnte nicht gefunden werden.";
        #endregion
    }
}
