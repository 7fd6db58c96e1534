namespace VELVAVIK.Setup.Sql.WPF.Enum
{
    /// <summary>
    /// Product type of Windows; the values are those of OSVERSIONINFOEX.wProductType.
    /// </summary>
    public enum OSProductType
    {
        Workstation = 1,
        Server_DomainController = 2,
        Server = 3
    }
}
