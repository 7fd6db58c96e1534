/*
 * Describes one 64-bit SQL Server package that the setup wizard can offer. Its technical
 * requirements are a minimum OS version of 6.2.9200 and an x64 platform, and it declares no
 * special requirements. The SqlServer base class reads both lists through the overridden
 * properties. WelcomePageViewModel creates it with the bundle and lists it only when its technical
 * requirements hold.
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
  internal class SQL2016_SP2_64 : SqlServer
  {
    private static readonly List<IRequirement> _technicalRequirements = new List<IRequirement>()
    {
      new OSRequirement(new Version(6, 2, 9200)),
      new PlatformRequirement(OSPlatformType.x64)
    };
    /// <summary>
    /// Empty, so this package brings no special requirements to the check made when Install is
    /// pressed.
    /// </summary>
    private static readonly List<IRequirement> _specialRequirements = new List<IRequirement>();

    public override PackageId PackageId => PackageId.SQL2016_SP2_64;

    protected override IEnumerable<IRequirement> TechnicalRequirements => SQL2016_SP2_64._technicalRequirements;

    protected override IEnumerable<IRequirement> SpecialRequirements => SQL2016_SP2_64._specialRequirements;

    /// <summary>
    /// Rebuilt on every read: the default Program Files directory, then the shared SQL Server main
    /// directory, the version folder "130" and the setup log directory constant.
    /// </summary>
    public override string LogFilesRootDir => Path.Combine(IOService.GetProgramFilesDirectory(ProgramFilesDirectoryType.Default), SQL_SERVER_MAIN_DIRECTORY, "130", SQL_SERVER_SETUP_LOG_DIRECTORY);

    public SQL2016_SP2_64(Bundle bundle)
      : base(bundle)
    {
    }
  }
}
