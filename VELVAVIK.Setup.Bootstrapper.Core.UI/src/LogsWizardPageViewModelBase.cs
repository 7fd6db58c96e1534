using VELVAVIK.Framework.MVVM;
using VELVAVIK.Framework.WPF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    /// <summary>
    /// Base for wizard pages that show setup result messages and can open the setup logs or send
    /// them by e-mail.
    /// </summary>
    public abstract class LogsWizardPageViewModelBase : WizardPageViewModelBase
    {

        #region Felder

        protected readonly ILogger _logger;

        #endregion
        #region Eigenschaften

        public abstract ObservableCollection<SetupResultMessage> ResultMessages { get; protected set; }

        public ICommand ShowSetupLogsCommand { get; private set; }

        public ICommand SendSetupLogsByEMailCommand { get; private set; }

        #endregion
        #region Konstruktor

        public LogsWizardPageViewModelBase(ILogger logger)
        {
            // A logger is required, so the null-conditional call in the error handler is never
            // reached with null.
            _logger = logger ?? throw new ArgumentNullException("logger");

            ShowSetupLogsCommand = new DelegateCommand(ShowSetupLogsCommandHandler);
            SendSetupLogsByEMailCommand = new DelegateCommand(SendSetupLogsByEMailCommandHandler);
            // Runs after the commands are set; derived classes implement the setter, which is
            // called here before their own constructor body runs.
            ResultMessages = new ObservableCollection<SetupResultMessage>();
        }

        #endregion
        #region Methoden

        /// <summary>
        /// Holt die zu verwendenden Logs.
        /// </summary>
        /// <returns>Die zu verwendenden Logs.</returns>
        protected abstract IEnumerable<string> GetLogs();

        /// <summary>
        /// Zeigt die Logs des Setups an.
        /// </summary>
        private void ShowSetupLogsCommandHandler()
        {
            foreach (var log in GetLogs())
            {
                // Each log path is opened with its associated program; a missing path or one with no
                // association throws, which is logged so the remaining logs are still opened.
                try
                {
                    Process.Start(log);
                }
                catch (Exception ex)
                {
                    _logger?.WriteEntry(LogEntryType.Error, ex);
                }
            }
        }

        /// <summary>
        /// Versendet die Logs des Setups per E-Mail an das VELVAVIK.
        /// </summary>
        private void SendSetupLogsByEMailCommandHandler()
        {
            try
            {
                var body = this.CreateHtmlBody();
                // The archive has a fixed name in the temp folder, so a second send replaces the
                // first archive.
                var zipFile = Path.Combine(Path.GetTempPath(), "VELVAVIK_Setup_Protokolle.zip");
                // Run on every send, so the archive reflects the logs at the time of sending.
                ZipHelper.Create(zipFile, GetLogs(), createDirectory: true);
                MailHelper.OpenMailToVELVAVIKTechnik("Setup-Protokoll(e)", body, new[] { zipFile });
            }
            catch (Exception ex)
            {
                _logger?.WriteEntry(LogEntryType.Error, ex);
                var message = "Es ist ein Fehler beim Erstellen der E-Mail aufgetreten:\n\n " + ex.Message;
                ShowOKMessageBox(message, "Fehler", VELVAVIKSystemIcon.Exclamation);
            }
        }

        /// <summary>
        /// Holt die Anwendernummer.
        /// </summary>
        /// <returns>Die Anwendernummer.</returns>
        protected virtual int? GetUserNumber()
        {
            // Overridden by pages that know the user number; null puts a highlighted prompt into
            // the mail.
            return null;
        }

        /// <summary>
        /// Erstellt den HTML-Body der E-Mail zum Versenden.
        /// </summary>
        /// <returns>Der HTML-Body der E-Mail.</returns>
        private string CreateHtmlBody()
        {
            var html = Properties.Resources.EMailBodyTemplate;
            var userNumber = GetUserNumber();
            if (userNumber.HasValue)
            {
                html = html.Replace("{userNumberText}", string.Format("<p><b>Anwendernummer:</b> {0}</p>", userNumber.Value));
            }
            else
            {
                html = html.Replace("{userNumberText}", "<span style=\"background-color: #FFFF00\">Geben Sie hier bitte Ihre Anwendernummer ein: </span>");
            }

            // Line breaks become HTML breaks, while the message text itself is not escaped.
            html = html.Replace("{errorMessage}", GetFullResultMessagesText().Replace("\n", "<br />"));

            return html;
        }

        private string GetFullResultMessagesText()
        {
            // Example: an Error message "Disk full" becomes "Error: Disk full", one message per
            // line.
            return string.Join(Environment.NewLine, ResultMessages.Select(m => m.Type.ToString() + ": " + m.Message));
        }

        #endregion

    }
}
