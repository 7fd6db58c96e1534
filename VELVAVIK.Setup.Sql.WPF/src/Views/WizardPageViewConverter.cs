using System;
using System.Globalization;
using System.Windows.Data;
using VELVAVIK.Framework.MVVM;

namespace VELVAVIK.Setup.Sql.WPF.Views
{
    /// <summary>
    /// Turns a wizard page view model into its view. The view is created and bound by the page's
    /// presenter, so the view model's OnViewLoaded runs whenever the page is shown; the presenter
    /// is kept per view model, so a page shown again keeps its view.
    /// </summary>
    public class WizardPageViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var viewModel = value as ViewModelBase;
            if (viewModel == null)
            {
                return null;
            }
            return StandalonePresenterFactory.Default.GetOrCreatePresenter(viewModel, null).View;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
