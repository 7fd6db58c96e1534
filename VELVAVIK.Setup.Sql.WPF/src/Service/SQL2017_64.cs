/*
 * Describes the 64-bit SQL Server 2017 package for the setup wizard. Its technical requirements
 * are an OS of at least 6.2.9200, an x64 platform and a system that is not Windows Server 2016
 * Essentials. It declares no special requirements. WelcomePageViewModel creates it with the bundle
 * and offers it only if all three technical checks pass.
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
  internal class SQL2017_64 : SqlServer
  {
    /// <summary>
    /// Same OS and platform checks as the 2016 package, plus the Essentials exclusion, so a machine
    /// can qualify for 2016 but not for 2017.
    /// </summary>
    private static readonly List<IRequirement> _technicalRequirements = new List<IRequirement>()
    {
      new OSRequirement(new Version(6, 2, 9200)),
      new PlatformRequirement(OSPlatformType.x64),
      new NotWindowsServer2016Essentials()
    };
    private static readonly List<IRequirement> _specialRequirements = new List<IRequirement>();

    public override PackageId PackageId => PackageId.SQL2017_64;

    protected override IEnumerable<IRequirement> TechnicalRequirements => SQL2017_64._technicalRequirements;

    protected override IEnumerable<IRequirement> SpecialRequirements => SQL2017_64._specialRequirements;

    /// <summary>
    /// Same path layout as the other packages, with the version folder "140".
    /// </summary>
    public override string LogFilesRootDir => Path.Combine(IOService.GetProgramFilesDirectory(ProgramFilesDirectoryType.Default), SQL_SERVER_MAIN_DIRECTORY, "140", SQL_SERVER_SETUP_LOG_DIRECTORY);

    public SQL2017_64(Bundle bundle)
      : base(bundle)
    {
    }
  }
}
