using VELVAVIK.Framework.Result;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    /// <summary>
    /// Eine Ergebnismeldung des Setups, die auf einer Seite angezeigt und per E-Mail versendet wird.
    /// </summary>
    public class SetupResultMessage
    {
        #region Eigenschaften

        /// <summary>
        /// Liefert die Art der Meldung.
        /// </summary>
        public ResultType Type { get; private set; }

        /// <summary>
        /// Liefert den Text der Meldung.
        /// </summary>
        public string Message { get; private set; }

        #endregion
        #region Konstruktor

        public SetupResultMessage(ResultType type, string message)
        {
            Type = type;
            Message = message;
        }

        #endregion
    }
}
