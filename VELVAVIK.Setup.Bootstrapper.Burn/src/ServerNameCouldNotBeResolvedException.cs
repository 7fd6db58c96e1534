/*
 * Declares the package exception reporting that the download server for a package was unreachable,
 * with the package name supplied through PackageException.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    public class ServerNameCouldNotBeResolvedException : PackageException
    {
        #region Constructors
        public ServerNameCouldNotBeResolvedException() : base() { }

        public ServerNameCouldNotBeResolvedException(string packageName) : base(packageName) { }

        public ServerNameCouldNotBeResolvedException(string packageName, Exception innerException) : base(packageName, innerException) { }

        protected ServerNameCouldNotBeResolvedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Properties
        /// <summary>
        /// Only {0} may appear, since PackageException.Message passes the package name as the
        /// single format argument.
        /// </summary>
        protected override string ErrorMessage => "Der Server für das Herunterladen des Pakets '{0}' konnte nicht erreicht werden.";
        #endregion
    }
}
