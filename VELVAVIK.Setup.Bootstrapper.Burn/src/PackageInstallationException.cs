/*
 * Declares the package exception for a package that could not be installed; every constructor
 * forwards to PackageException, which stores the name and fills it into the template below.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    public class PackageInstallationException : PackageException
    {
        #region Constructors
        public PackageInstallationException() : base() { }

        public PackageInstallationException(string packageName) : base(packageName) { }

        public PackageInstallationException(string packageName, Exception innerException) : base(packageName, innerException) { }

        protected PackageInstallationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Properties
        /// <summary>
        /// Formatted with string.Format, so literal braces in this text would have to be doubled.
        /// </summary>
        protected override string ErrorMessage => "Das Paket '{0}' konnte nicht installiert werden.";
        #endregion
    }
}
