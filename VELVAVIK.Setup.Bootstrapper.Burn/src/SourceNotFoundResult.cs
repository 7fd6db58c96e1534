/*
 * Choices when a package source is missing: nothing, retry, or download.
 */
namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public enum SourceNotFoundResult
    {
        None,
        Retry,
        Download
    }
}
