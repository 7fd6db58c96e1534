/*
 * Turns a Burn status code into a typed exception. Known codes map to package, cancel, connection
 * or source exceptions, and the package name for these is resolved from the bundle. Any other code
 * becomes a Win32Exception when one with a meaningful message exists. Otherwise it becomes a
 * BurnStatusNegativeException holding the raw code.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public class BurnExceptionFactory
    {
        #region Fields
        /// <summary>
        /// These status codes are compared in CreateException. Each is stored through unchecked as
        /// a negative int, so it can serve as a case label for the int statusCode.
        /// </summary>
        private const int HrInvalidFunction = unchecked((int)0x80070001);
        private const int HrFileNotFound = unchecked((int)0x80070002);
        private const int HrNoData = unchecked((int)0x800700E8);
        private const int HrInstallUserExit = unchecked((int)0x80070642);
        private const int HrInstallFailure = unchecked((int)0x80070643);
        private const int HrInternetTimeout = unchecked((int)0x80072EE2);
        private const int HrInternetNameNotResolved = unchecked((int)0x80072EE7);
        private const int HrInternetConnectionAborted = unchecked((int)0x80072EFE);
        private const int GenericError = -1;

        private readonly Core.Bundle _bundle;
        private readonly BurnContext _context;
        #endregion

        #region Constructors
        public BurnExceptionFactory(Core.Bundle bundle, BurnContext context)
        {
            _bundle = bundle ?? throw new ArgumentNullException(nameof(bundle));
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }
        #endregion

        #region Methods

        /// <summary>
        /// additionalInfo is optional. Only its first element is read, as the package id handed to
        /// GetPackageName.
        /// </summary>
        public Exception CreateException(int statusCode, params object[] additionalInfo)
        {
            switch (statusCode)
            {
                case HrInstallFailure:
                    return new PackageInstallationException(GetPackageName(additionalInfo));

                case HrInstallUserExit:
                    return new UserCanceledException();

                case HrNoData:
                    return new FailedToConnectToChildProcessException();

                case HrFileNotFound:
                    return new SourceNotFoundException(GetPackageName(additionalInfo));

                case HrInvalidFunction:
                    return new CannotExtractFilesFromContainerException(GetPackageName(additionalInfo));

                // All three network failures raise the same ServerNameCouldNotBeResolvedException,
                // so a timeout is reported like a name resolution failure.
                case HrInternetTimeout:
                case HrInternetNameNotResolved:
                case HrInternetConnectionAborted:
                    return new ServerNameCouldNotBeResolvedException(GetPackageName(additionalInfo));

                case GenericError:
                    return new PackageInstallationException(GetPackageName(additionalInfo));

                default:
                    // The Win32Exception is returned only when its message does not contain
                    // "Unknown error", compared ignoring case. Codes without a meaningful system
                    // text fall through to BurnStatusNegativeException.
                    if (ErrorHelper.IsWin32Error(statusCode, out Win32Exception win32Exception) &&
                        !win32Exception.Message.Contains(
                            "Unknown error",
                            StringComparison.OrdinalIgnoreCase))
                    {
                        return win32Exception;
                    }

                    return new BurnStatusNegativeException(statusCode);
            }
        }

        /// <summary>
        /// Example: for info { "Pkg1" } with a bundle package whose Id is "Pkg1", this returns that
        /// package's DisplayName. With no such package it returns "Pkg1" itself. Null or empty info
        /// returns an empty string. Ids are compared with ==, so matching is case-sensitive.
        /// </summary>
        private string GetPackageName(object[] info)
        {

            if (info != null && info.Length > 0)
            {
                string packageId = info[0]?.ToString();
                var package = _bundle.Packages.FirstOrDefault(p => p.Id == packageId);
                if (package != null)
                    return package.DisplayName;
                return packageId;
            }
            return string.Empty;
        }
        #endregion
    }
}
