/*
 * Describes the 64-bit SQL Server 2019 package for the setup wizard. Its technical requirements
 * are OS version 10.0 or later, an x64 platform and a system that is not Windows Server 2016
 * Essentials, and it declares no special requirements. WelcomePageViewModel builds it from the
 * bundle and keeps it in the offered list only when these checks pass.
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
  internal class SQL2019_64 : SqlServer
  {
    /// <summary>
    /// The OS bound here is 10.0, higher than the 6.2.9200 used by the 2016 and 2017 packages.
    /// </summary>
    private static readonly List<IRequirement> _technicalRequirements = new List<IRequirement>()
    {
      new OSRequirement(new Version(10, 0)),
      new PlatformRequirement(OSPlatformType.x64),
      new NotWindowsServer2016Essentials()
    };
    private static readonly List<IRequirement> _specialRequirements = new List<IRequirement>();

    public override PackageId PackageId => PackageId.SQL2019_64;

    protected override IEnumerable<IRequirement> TechnicalRequirements => SQL2019_64._technicalRequirements;

    protected override IEnumerable<IRequirement> SpecialRequirements => SQL2019_64._specialRequirements;

    /// <summary>
    /// The version folder here is "150".
    /// </summary>
    public override string LogFilesRootDir => Path.Combine(IOService.GetProgramFilesDirectory(ProgramFilesDirectoryType.Default), SQL_SERVER_MAIN_DIRECTORY, "150", SQL_SERVER_SETUP_LOG_DIRECTORY);

    public SQL2019_64(Bundle bundle)
      : base(bundle)
    {
    }
  }
}
