namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Antwort auf verwendete Dateien. None lässt die Standard-Antwort der Engine bestehen.
    /// </summary>
    public enum FilesInUseResult
    {
        None,
        Retry,
        Ignore,
        Abort,
    }
}
