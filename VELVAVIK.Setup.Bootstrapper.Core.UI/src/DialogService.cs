using System.Windows.Forms;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    /// <summary>
    /// Stellt die Darstellung von System-Dialogen bereit.
    /// </summary>
    public static class DialogService
    {
        /// <summary>
        /// Zeigt den Windows-Ordner-Auswahl-Dialog an und gibt den ausgewählten Ordner zurück.
        /// </summary>
        /// <param name="description">Die Beschreibung im Dialog.</param>
        /// <returns>Der ausgewählte Pfad.</returns>
        public static string ShowFolderBrowserDialog(string description)
        {
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                // The dialog opens on the system drive rather than on a previous choice.
                folderBrowserDialog.SelectedPath = IOService.GetSystemDrive();
                folderBrowserDialog.Description = description;
                folderBrowserDialog.ShowNewFolderButton = true;
                // Any result other than OK, such as cancel or closing the dialog, falls through to
                // the empty string.
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    return folderBrowserDialog.SelectedPath;
                }
            }

            // An empty string means no folder was chosen, so callers must test for it instead of
            // null.
            return "";
        }
    }
}
