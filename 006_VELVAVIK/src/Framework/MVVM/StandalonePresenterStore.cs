using System.Windows;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Merkt sich zu jeder View ihren Presenter (als angefügte Eigenschaft der View).
    /// </summary>
    public static class StandalonePresenterStore
    {
        private static readonly DependencyProperty PresenterProperty =
            DependencyProperty.RegisterAttached("Presenter", typeof(StandalonePresenter), typeof(StandalonePresenterStore), new PropertyMetadata(null));

        public static void SetPresenter(FrameworkElement view, StandalonePresenter presenter)
        {
            view.SetValue(PresenterProperty, presenter);
        }

        public static void RemovePresenter(FrameworkElement view)
        {
            view.ClearValue(PresenterProperty);
        }
    }
}
