namespace VELVAVIK.Core.WPF.SharedUI.Controls
{
    /// <summary>
    /// How a preview column is searched.
    /// </summary>
    public enum ColumnSearchMode
    {
    }

    /// <summary>
    /// Data type of a preview column.
    /// </summary>
    public enum ColumnType
    {
    }

    public delegate void PreviewTextEditSelectionConfirmedEventHandler(object sender, PreviewTextEditSelectionConfirmedEventArgs e);
}
