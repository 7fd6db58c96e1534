namespace VELVAVIK.Setup.Bootstrapper.Core.Invoker.Msi
{
    /// <summary>
    /// The wizard's SQL edition classes import this namespace but use nothing from it. A namespace
    /// exists for a referencing assembly only if it holds a type, so this type keeps the import
    /// valid. It has no members because no caller needs one.
    /// </summary>
    internal static class MsiInvokerNamespace
    {
    }
}
