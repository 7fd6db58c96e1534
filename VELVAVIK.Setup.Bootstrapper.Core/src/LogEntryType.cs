namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Art eines Protokolleintrags. Der Name erscheint im Protokoll (z. B. "VELVAVIK Error: ").
    /// </summary>
    public enum LogEntryType
    {
        Verbose,
        Info,
        Error,
    }
}
