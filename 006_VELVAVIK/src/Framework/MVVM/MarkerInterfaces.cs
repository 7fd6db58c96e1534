namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Kontext eines ViewModels; wird je Typ über GetContext/SetContext verwaltet.
    /// </summary>
    public interface IViewModelContext
    {
    }

    /// <summary>
    /// Erweiterung eines ViewModels; wird je Typ über AddViewModelExtension/GetViewModelExtension verwaltet.
    /// </summary>
    public interface IViewModelExtension
    {
    }

    /// <summary>
    /// Erweiterung eines Presenters; wird je Typ über AddPresenterExtension/GetPresenterExtension verwaltet.
    /// </summary>
    public interface IPresenterExtension
    {
    }
}
