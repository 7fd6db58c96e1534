using System.ComponentModel.DataAnnotations;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Geplante Aktion für ein Paket oder Feature. Der Anzeigename erscheint in der Fortschrittsanzeige
    /// und im Feature-Baum.
    /// </summary>
    public enum ExecutionAction
    {
        None,

        [Display(Name = "Installieren")]
        Install,

        [Display(Name = "Deinstallieren")]
        Uninstall,

        [Display(Name = "Reparieren")]
        Repair,

        [Display(Name = "Ändern")]
        Modify,

        [Display(Name = "Administrative Installation")]
        AdminInstall,

        [Display(Name = "Aktualisieren")]
        MinorUpgrade,

        [Display(Name = "Aktualisieren")]
        MajorUpgrade,

        [Display(Name = "Patch installieren")]
        Patch,

        [Display(Name = "Hinzufügen")]
        AddLocal,

        [Display(Name = "Neu installieren")]
        Reinstall,
    }
}
