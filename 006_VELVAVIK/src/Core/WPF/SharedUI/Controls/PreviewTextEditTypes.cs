namespace VELVAVIK.Core.WPF.SharedUI.Controls
{
    /// <summary>
    /// Wie in einer Spalte der Vorschau gesucht wird.
    /// </summary>
    public enum ColumnSearchMode
    {
    }

    /// <summary>
    /// Datentyp einer Spalte der Vorschau.
    /// </summary>
    public enum ColumnType
    {
    }

    public delegate void PreviewTextEditSelectionConfirmedEventHandler(object sender, PreviewTextEditSelectionConfirmedEventArgs e);
}
