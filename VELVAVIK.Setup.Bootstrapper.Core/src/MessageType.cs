namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Art einer Pipe-Nachricht; wird als erstes Byte jeder Nachricht übertragen.
    /// </summary>
    public enum MessageType : byte
    {
        Text = 1,
        Object = 2,
    }
}
