namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Context of a view model; kept per type through GetContext/SetContext.
    /// </summary>
    public interface IViewModelContext
    {
    }

    /// <summary>
    /// Extension of a view model; kept per type through AddViewModelExtension/GetViewModelExtension.
    /// </summary>
    public interface IViewModelExtension
    {
    }

    /// <summary>
    /// Extension of a presenter; kept per type through AddPresenterExtension/GetPresenterExtension.
    /// </summary>
    public interface IPresenterExtension
    {
    }
}
