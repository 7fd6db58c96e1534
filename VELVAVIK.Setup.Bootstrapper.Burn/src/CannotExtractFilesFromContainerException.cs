/*
 * Declares a package exception whose message is the fixed German template below, with the package
 * name filled in by PackageException.Message.
 */
using System;
using System.Runtime.Serialization;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    public class CannotExtractFilesFromContainerException : PackageException
    {
        #region Constructors
        public CannotExtractFilesFromContainerException() : base() { }

        public CannotExtractFilesFromContainerException(string packageName) : base(packageName) { }

        public CannotExtractFilesFromContainerException(string packageName, Exception innerException) : base(packageName, innerException) { }

        protected CannotExtractFilesFromContainerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Properties
        /// <summary>
        /// {0} receives the package name; after the parameterless constructor the name is null and
        /// string.Format puts an empty string in its place.
        /// </summary>
        protected override string ErrorMessage => "Die Dateien des Pakets '{0}' konnten nicht aus dem Container entpackt werden.";
        #endregion
    }
}
