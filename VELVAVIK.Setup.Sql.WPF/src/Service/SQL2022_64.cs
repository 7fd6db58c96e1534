/*
 * Describes the 64-bit SQL Server 2022 package for the setup wizard. It has the same technical
 * requirements as the 2019 package: OS 10.0 or later, x64, and not Windows Server 2016 Essentials.
 * It has no special requirements. It is the only one of the four package classes that also names a
 * cumulative update package.
 */
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Bootstrapper.Core.Invoker.Msi;
using VELVAVIK.Setup.Bootstrapper.Core.Invoker.XmlSilentSetup;
using VELVAVIK.Setup.Sql.WPF.Enum;
using VELVAVIK.Setup.Sql.WPF.Requirement;
using System;
using System.Collections.Generic;
using System.IO;

namespace VELVAVIK.Setup.Sql.WPF.Service
{
  internal class SQL2022_64 : SqlServer
  {
    /// <summary>
    /// Because it is last in the welcome page's list, this package is the one recommended whenever
    /// it passes these checks.
    /// </summary>
    private static readonly List<IRequirement> _technicalRequirements = new List<IRequirement>()
    {
      new OSRequirement(new Version(10, 0)),
      new PlatformRequirement(OSPlatformType.x64),
      new NotWindowsServer2016Essentials()
    };
    private static readonly List<IRequirement> _specialRequirements = new List<IRequirement>();

    public override PackageId PackageId => PackageId.SQL2022_64;

    /// <summary>
    /// The 2016, 2017 and 2019 classes do not override this property.
    /// </summary>
    public override PackageId? CumulativeUpdatePackageId => PackageId.SQL2022_CU7_64;

    protected override IEnumerable<IRequirement> TechnicalRequirements => SQL2022_64._technicalRequirements;

    protected override IEnumerable<IRequirement> SpecialRequirements => SQL2022_64._specialRequirements;

    /// <summary>
    /// The version folder here is "160".
    /// </summary>
    public override string LogFilesRootDir => Path.Combine(IOService.GetProgramFilesDirectory(ProgramFilesDirectoryType.Default), SQL_SERVER_MAIN_DIRECTORY, "160", SQL_SERVER_SETUP_LOG_DIRECTORY);

    public SQL2022_64(Bundle bundle)
      : base(bundle)
    {
    }
  }
}
