/*
 * Tells executable packages apart from Windows Installer packages.
 */
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public enum PackageType
    {
        Exe,
        Msi
    }
}
