/*
 * Names SQL Server editions with display labels. Each member is bound to a fixed numeric
 * identifier, not a running sequence, so a raw number only maps to the right edition if these
 * values stay exactly as written.
 */
using System.ComponentModel.DataAnnotations;

namespace VELVAVIK.Server.Configurator.Models
{
    /// <summary>
    /// The long underlying type holds both the negative and the positive members; a number with no
    /// matching member still casts to this enum but has no Display name.
    /// </summary>
    public enum SqlServerEdition : long
    {
        /// <summary>
        /// Zero is the default of an unset field, so an edition that was never assigned shows as
        /// N.A.
        /// </summary>
        [Display(Name = "N.A.")]
        Undefined = 0,
        [Display(Name = "Enterprise")]
        Enterprise = 1804890536,
        [Display(Name = "Enterprise Edition: Core-based Licensing")]
        Enterprise_Edition_Core_based_Licensing = 1872460670,
        [Display(Name = "Enterprise Evaluation")]
        Enterprise_Evaluation = 610778273,
        [Display(Name = "Business Intelligence")]
        Business_Intelligence = 284895786,
        [Display(Name = "Developer")]
        Developer = -2117995310,
        [Display(Name = "Express")]
        Express = -1592396055,
        [Display(Name = "Express with Advanced Services")]
        Express_with_Advanced_Services = -133711905,
        [Display(Name = "Standard")]
        Standard = -1534726760,
        [Display(Name = "Web")]
        Web = 1293598313,
        [Display(Name = "SQL Database or Azure Synapse Analytics")]
        SQL_Database_or_Azure_Synapse_Analytics = 1674378470,
        [Display(Name = "Azure SQL Edge Developer")]
        Azure_SQL_Edge_Developer = -1461570097,
        [Display(Name = "Azure SQL Edge")]
        Azure_SQL_Edge = 1994083197
    }
}
