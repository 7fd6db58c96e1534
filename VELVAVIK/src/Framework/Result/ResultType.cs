/*
 * Severity of a result, each value carrying a display name, with German labels for Warning and
 * Error.
 */
namespace VELVAVIK.Framework.Result
{
    using System.ComponentModel.DataAnnotations;

    public enum ResultType
    {
        /// <summary>
        /// Undefined is the zero default and shows an empty name.
        /// </summary>
        [Display(Name = "")]
        Undefined = 0,

        [Display(Name = "Ok")]
        Ok,

        [Display(Name = "Info")]
        Info,

        [Display(Name = "Warnung")]
        Warning,

        [Display(Name = "Fehler")]
        Error
    }
}
