/*
 * Lists FILESTREAM access levels with German display names; the values 0 to 3 are sent unchanged
 * as AccessLevel to EnableFilestream.
 */
using System.ComponentModel.DataAnnotations;

namespace VELVAVIK.Server.Configurator.Models
{
    public enum FilestreamAccessLevel
    {
        [Display(Name = "Deaktiviert")]
        Disabled = 0,
        [Display(Name = "Transact-SQL-Zugriff aktiviert")]
        TSQLAccessEnabled = 1,
        [Display(Name = "Vollzugriff aktiviert")]
        FullAccessEnabled = 2,
        [Display(Name = "Remote-Vollzugriff aktiviert")]
        RemoteFullAccessEnabled = 3
    }
}
