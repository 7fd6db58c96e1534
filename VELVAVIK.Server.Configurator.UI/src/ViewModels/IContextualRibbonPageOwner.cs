using DevExpress.Xpf.Ribbon;

namespace VELVAVIK.Server.Configurator.UI.ViewModels
{
    /// <summary>
    /// A view that brings its own ribbon, which the hosting window merges into the window's ribbon.
    /// </summary>
    public interface IContextualRibbonPageOwner
    {
        RibbonControl ContextualRibbonControl { get; }
    }
}
