namespace VELVAVIK.Framework.WPF.Controls
{
    /// <summary>
    /// Ergebnis eines Speichervorgangs, das die Statusleiste anzeigt.
    /// </summary>
    public enum SavingResult
    {
        Saved,
        ValidationError
    }
}
