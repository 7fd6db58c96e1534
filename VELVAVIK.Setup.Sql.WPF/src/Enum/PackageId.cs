namespace VELVAVIK.Setup.Sql.WPF.Enum
{
    /// <summary>
    /// Ids of the SQL Server packages in the bundle. Each name is the Burn package id, so
    /// ToString() finds the package in Bundle.Packages.
    /// </summary>
    public enum PackageId
    {
        SQL2016_SP2_64,
        SQL2017_64,
        SQL2019_64,
        SQL2022_64,
        SQL2022_CU7_64
    }
}
