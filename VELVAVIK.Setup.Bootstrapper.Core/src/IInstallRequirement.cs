namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Voraussetzung eines installierbaren Elements.
    /// </summary>
    public interface IInstallRequirement
    {
        bool IsFulfilled();

        /// <summary>
        /// Hinweis, der angezeigt wird, wenn die Voraussetzung nicht erfüllt ist.
        /// </summary>
        string Message { get; }
    }
}
