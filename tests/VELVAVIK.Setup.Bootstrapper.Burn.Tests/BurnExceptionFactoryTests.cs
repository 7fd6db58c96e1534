/*
 * Checks that BurnExceptionFactory turns a Burn status code and a package id into a specific
 * exception type. Its German message names the package by display name. The factory is built over
 * a one-package bundle, so the id VelvavikDb resolves to 'VELVAVIK Datenbank', while an unknown id
 * appears in the message as given. A Win32 status outside the mapped cases is expected to come
 * back as a Win32Exception that carries the status's low error code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;
using Xunit;

namespace VELVAVIK.Setup.Bootstrapper.Burn.Tests
{
    public class BurnExceptionFactoryTests
    {
        /// <summary>
        /// A fresh factory for each case, over a bundle whose only package has the id VelvavikDb,
        /// so the display-name lookup has exactly one entry to find.
        /// </summary>
        private static BurnExceptionFactory CreateFactory()
        {
            var bundle = new Bundle("{6A3C1E52-2B7F-4C1D-9E8A-1F2B3C4D5E6F}", "VELVAVIK SQL Setup", new SetupVersion("2.1.0.0"), null,
                new List<Package> { new ExePackage("VelvavikDb", "VELVAVIK Datenbank", VELVAVIKInstallState.Absent, null, null, true, false, "db.exe", true, null, "") }, null);
            return new BurnExceptionFactory(bundle, TestBurn.Load(TestBurn.CreateEngine()));
        }

        /// <summary>
        /// Each row gives a status, the package id passed with it, the expected exception type and
        /// the expected message. A null message means only the type is checked.
        /// </summary>
        [Theory]
        [InlineData(unchecked((int)0x80070643), "VelvavikDb", typeof(PackageInstallationException), "Das Paket 'VELVAVIK Datenbank' konnte nicht installiert werden.")]
        [InlineData(-1, "Unbekannt", typeof(PackageInstallationException), "Das Paket 'Unbekannt' konnte nicht installiert werden.")]
        [InlineData(unchecked((int)0x80070002), "VelvavikDb", typeof(SourceNotFoundException), "Die Quelle für das Paket 'VELVAVIK Datenbank' konnte nicht gefunden werden.")]
        [InlineData(unchecked((int)0x80070001), "VelvavikDb", typeof(CannotExtractFilesFromContainerException), "Die Dateien des Pakets 'VELVAVIK Datenbank' konnten nicht aus dem Container entpackt werden.")]
        [InlineData(unchecked((int)0x80072EE2), "VelvavikDb", typeof(ServerNameCouldNotBeResolvedException), "Der Server für das Herunterladen des Pakets 'VELVAVIK Datenbank' konnte nicht erreicht werden.")]
        [InlineData(unchecked((int)0x80070642), "VelvavikDb", typeof(UserCanceledException), null)]
        [InlineData(unchecked((int)0x800700E8), "VelvavikDb", typeof(FailedToConnectToChildProcessException), "Die Verbindung zum Kindprozess des Setups konnte nicht hergestellt werden.")]
        [InlineData(unchecked((int)0x80040001), "VelvavikDb", typeof(BurnStatusNegativeException), "Das Setup hat den Fehlerstatus 0x80040001 gemeldet.")]
        public void CreateException_NamesThePackageOfTheStatus(int status, string packageId, Type expectedType, string expectedMessage)
        {
            var exception = CreateFactory().CreateException(status, packageId);

            Assert.IsType(expectedType, exception);
            // Only the cancel row passes null, so for UserCanceledException the test checks the
            // type alone.
            if (expectedMessage != null)
            {
                Assert.Equal(expectedMessage, exception.Message);
            }
        }

        [Fact]
        public void CreateException_OtherWin32Status_BecomesItsWin32Exception()
        {
            // No package id is passed, so only the status decides which exception comes back.
            var exception = CreateFactory().CreateException(unchecked((int)0x80070652));

            // Trace: 0x80070652 keeps its low 16 bits, 0x652, as the native error code.
            Assert.Equal(0x652, Assert.IsType<Win32Exception>(exception).NativeErrorCode);
        }
    }
}
