namespace VELVAVIK.Setup.Sql.WPF.Enum
{
    /// <summary>
    /// Processor architecture of the operating system.
    /// </summary>
    public enum OSPlatformType
    {
        x86,
        x64
    }
}
