namespace VELVAVIK.Framework.WPF.Controls
{
    /// <summary>
    /// Result of a save, shown by the status bar.
    /// </summary>
    public enum SavingResult
    {
        Saved,
        ValidationError
    }
}
