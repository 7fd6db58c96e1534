/*
 * Stores a view's presenter as an attached dependency property value on the view, so the link
 * lives and ends with the view. RemovePresenter clears the local value, leaving the default null.
 */
using System.Windows;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Keeps each view's presenter as an attached property of the view.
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
