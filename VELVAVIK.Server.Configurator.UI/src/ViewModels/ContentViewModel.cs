/*
 * Base class for view models that load their data asynchronously and report failures in message
 * boxes. LoadDataAsync raises DataLoading, awaits the subclass's OnLoadDataAsync, then raises
 * DataLoaded. Any exception from loading is shown to the user and not rethrown, so callers never
 * see it.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;

namespace VELVAVIK.Server.Configurator.UI.ViewModels
{
    public abstract class ContentViewModel : ViewModelBase
    {
        protected readonly IMessageBoxService _messageBoxService;

        public ContentViewModel(IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService ?? throw new ArgumentNullException(nameof(messageBoxService));
        }

        /// <summary>
        /// Subclasses implement the actual loading; LoadDataAsync wraps it with the events and
        /// error handling.
        /// </summary>
        protected abstract Task OnLoadDataAsync();

        public event EventHandler DataLoading;

        public event EventHandler DataLoaded;

        public async Task LoadDataAsync()
        {
            OnDataLoading(EventArgs.Empty);

            try
            {
                await OnLoadDataAsync();
            }
            catch (Exception ex)
            {
                // Catching here means DataLoaded below is raised after failures as well as
                // successes.
                ShowError(ex);
            }

            OnDataLoaded(EventArgs.Empty);
        }

        protected virtual void OnDataLoading(EventArgs e)
        {
            DataLoading?.Invoke(this, e);
        }

        protected virtual void OnDataLoaded(EventArgs e)
        {
            DataLoaded?.Invoke(this, e);
        }

        protected void ShowInfo(string caption, string message)
        {
            _messageBoxService.ShowMessage(message, caption, MessageButton.OK, MessageIcon.Information);
        }

        protected void ShowError(Exception ex)
        {
            string caption = "Unerwarteter Fehler";
            // A SqlException shows its message, procedure and server on separate lines; any other
            // exception shows its full ToString.
            string message = ex is SqlException sqlException
                ? $"{ex.Message + Environment.NewLine}Procedure: {sqlException.Procedure + Environment.NewLine}Server: {sqlException.Server}"
                : ex.ToString();

            message = message + Environment.NewLine + Environment.NewLine + "Wollen Sie den Fehler in die Zwischenablage kopieren?";

            if (_messageBoxService.ShowMessage(message, caption, MessageButton.YesNo, MessageIcon.Error, MessageResult.No) == MessageResult.Yes)
            {
                // Copies ex.ToString(), not the displayed text, so a SqlException's stack trace
                // also reaches the clipboard.
                Clipboard.SetText(ex.ToString());
            }
        }
    }
}
