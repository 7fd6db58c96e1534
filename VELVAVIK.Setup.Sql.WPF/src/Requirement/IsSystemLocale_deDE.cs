using VELVAVIK.Setup.Sql.WPF.Helper;

namespace VELVAVIK.Setup.Sql.WPF.Requirement
{
    /// <summary>
    /// The regional format must be German (Germany). The error page offers a link to the Region
    /// settings for this requirement and returns to the welcome page once the format is changed.
    /// </summary>
    public class IsSystemLocale_deDE : IRequirement
    {
        public bool IsFullfilled()
        {
            return RegistryHelper.IsSystemLocale_deDE();
        }

        public string NotFullfilledText => "Das Regionalformat ist nicht auf \"Deutsch (Deutschland)\" eingestellt. Bitte stellen Sie in den Regionseinstellungen das Format \"Deutsch (Deutschland)\" ein.";
    }
}
