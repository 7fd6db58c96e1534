using VELVAVIK.Framework.MVVM;
using VELVAVIK.Framework.WPF;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    /// <summary>
    /// Header text and the visibility and enabled state of the Back, Next, Cancel and Finish
    /// buttons for one wizard page.
    /// </summary>
    public abstract class WizardPageViewModelBase : ViewModelBase
    {
        #region Felder        
        #endregion

        #region Eigenschaften

        /// <summary>
        /// Liefert oder setzt einen Wert, der bestimmt, ob der Header angezeigt wird.
        /// </summary>
        public virtual bool ShowHeader { get; set; } = true;

        /// <summary>
        /// Liefert oder setzt die Überschrift der Seite.
        /// </summary>
        public virtual string Header { get; set; }

        /// <summary>
        /// Liefert oder setzt die Beschreibung der Seite.
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Liefert oder setzt die Verfügbarkeit des Zurück-Button der Seite.
        /// </summary>
        public virtual bool ShowBack { get; set; }

        /// <summary>
        /// Liefert oder setzt die Aktivität des Zurück-Button der Seite.
        /// </summary>
        public virtual bool CanBack { get; set; }
        
        /// <summary>
        ///  Liefert oder setzt die Verfügbarkeit des Weiter-Button der Seite.
        /// </summary>
        public virtual bool ShowNext { get; set; }

        /// <summary>
        /// Liefert oder setzt die Aktivität des Weiter-Button der Seite.
        /// </summary>
        public virtual bool CanNext { get; set; }

        /// <summary>
        /// Liefert oder setzt die Verfügbarkeit des Abbrechen-Button der Seite.
        /// </summary>
        public virtual bool ShowCancel { get; set; }

        /// <summary>
        /// Liefert oder setzt die Aktivität des Abbrechen-Button der Seite.
        /// </summary>
        public virtual bool CanCancel { get; set; }

        /// <summary>
        /// Liefert oder setzt die Verfügbarkeit des Fertig-Button der Seite.
        /// </summary>
        public virtual bool ShowFinish { get; set; }
        
        /// <summary>
        /// Liefert oder setzt die Aktivität des Fertig-Button der Seite.
        /// </summary>
        public virtual bool CanFinish { get; set; }

        #endregion

        #region Konstruktor        

        #endregion

        #region Methoden

        /// <summary>
        /// Fragt den Anwender, ob das Setup abgebrochen werden soll.
        /// </summary>
        /// <returns><c>true</c>, wenn das Setup abgebrochen werden soll, ansonsten <c>false</c>.</returns>
        protected bool UserConfirmedQuit()
        {
            // Only an explicit Yes counts as confirmation; No or closing the box keeps the setup
            // running.
            var result = ShowYesNoMessageBox("Möchten Sie das Setup wirklich abbrechen?", "Abbrechen", VELVAVIKSystemIcon.Exclamation);
            // Derived Quit implementations can use this to decide whether cancelling goes ahead.
            return result == ButtonIdentifier.Yes;
        }

        /// <summary>
        /// Verarbeitet den Abbrechen-Button.
        /// </summary>
        /// <returns><c>true</c>, wenn der Quit-Befehl abgebrochen werden soll, ansonsten <c>false</c>.</returns>
        public abstract bool Quit();
        
        #endregion
    }
}
