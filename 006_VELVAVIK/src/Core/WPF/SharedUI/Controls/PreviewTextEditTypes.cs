namespace VELVAVIK.Core.WPF.SharedUI.Controls
{
    /// <summary>
    /// Wie in einer Spalte der Vorschau gesucht wird.
    /// </summary>
    public enum ColumnSearchMode
    {
        None,
        StartsWith,
        Contains
    }

    /// <summary>
    /// Datentyp einer Spalte der Vorschau.
    /// </summary>
    public enum ColumnType
    {
        Text,
        Number,
        Date
    }

    public delegate void PreviewTextEditSelectionConfirmedEventHandler(object sender, PreviewTextEditSelectionConfirmedEventArgs e);
}
