using VELVAVIK.Setup.Sql.WPF.Service;

namespace VELVAVIK.Setup.Sql.WPF
{
    /// <summary>
    /// State shared by the wizard pages: the SQL server and whether a restart is needed.
    /// </summary>
    public class SqlServerModel
    {
        public SqlServer SqlServer { get; set; }
 
        public bool IsRestartRequired { get; set; }
    }
}
