/*
 * Hosts the setup wizard and its four pages. The constructor creates one SqlServerModel and passes
 * it to the welcome, progress, finished and error page models. It registers them as Pages in that
 * order, points each page back to the wizard, and opens the welcome page. Pages move the wizard on
 * by setting SelectedPage or by calling ShowErrorPage or ShowFinishedPage, which fill the target
 * page before selecting it. The exception overload turns errors into message text with their
 * codes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Bootstrapper.Core.UI;

namespace VELVAVIK.Setup.Sql.WPF.ViewModel
{
  public class WizardViewModel : WizardViewModelBase
  {
    private string _title;

    public WelcomePageViewModel WelcomePageViewModel { get; private set; }

    public ProgressPageViewModel ProgressPageViewModel { get; private set; }

    public FinishedPageViewModel FinishedPageViewModel { get; private set; }

    public ErrorPageViewModel ErrorPageViewModel { get; private set; }

    public WizardViewModel(
      BurnContext context,
      Bundle bundle,
      BurnInfoService infoService,
      ILogger logger)
    {
      // Set only here, so this records when the wizard was constructed.
      this.StartTime = DateTime.Now;
      SqlServerModel model = new SqlServerModel();
      this.WelcomePageViewModel = new WelcomePageViewModel(context, bundle, infoService, model);
      this.ProgressPageViewModel = new ProgressPageViewModel(context, bundle, model, logger);
      this.FinishedPageViewModel = new FinishedPageViewModel(context, infoService, model);
      this.ErrorPageViewModel = new ErrorPageViewModel(context, infoService, model, logger);
      this.Pages = new ObservableCollection<WizardPageViewModelBase>()
      {
         this.WelcomePageViewModel,
         this.ProgressPageViewModel,
         this.FinishedPageViewModel,
         this.ErrorPageViewModel
      };
      // Every page reaches the wizard through VisibleParentViewModel to switch pages.
      foreach (WizardPageViewModelBase page in this.Pages)
        page.VisibleParentViewModel = this;
      // Selected after the back-links are set, so the welcome page can already reach the wizard
      // when its view loads.
      this.SelectedPage = this.WelcomePageViewModel;
    }

    public void ShowErrorPage(Exception ex, bool logsVisible = false, bool isRegionSettingsHyperlinkVisible = false)
    {
      if (ex == null)
        throw new ArgumentNullException(nameof (ex));
      // Only one level is unwrapped, and InnerException is the first of the aggregate's inner
      // exceptions. Any others are not shown.
      if (ex is AggregateException)
        ex = ex.InnerException;
      string errorText;
      // Win32Exception derives from ExternalException, so it must be tested first or its
      // NativeErrorCode would never appear. The text becomes the message, then "ErrorCode: …",
      // then "NativeErrorCode: …", separated by blank lines.
      if (ex is Win32Exception win32Exception)
        errorText = string.Format("{0}\n\nErrorCode: {1}\n\nNativeErrorCode: {2}", ex.Message, win32Exception.ErrorCode, win32Exception.NativeErrorCode);
      else if (ex is ExternalException externalException)
        errorText = string.Format("{0}\n\nErrorCode: {1}", ex.Message, externalException.ErrorCode);
      else
        errorText = ex.Message;
      this.ShowErrorPage(errorText, logsVisible, isRegionSettingsHyperlinkVisible);
    }

    public void ShowErrorPage(string errorText, bool logsVisible = false, bool isRegionSettingsHyperlinkVisible = false)
    {
      this.ErrorPageViewModel.ErrorText = errorText;
      this.ErrorPageViewModel.IsRegionSettingsHyperlinkVisible = isRegionSettingsHyperlinkVisible;
      // Set after the hyperlink flag, whose setter rewrites LogsVisible.
      this.ErrorPageViewModel.LogsVisible = logsVisible;
      // The page is switched only after its fields are filled, so the view never shows the error
      // page with stale text.
      this.SelectedPage = this.ErrorPageViewModel;
    }

    public void ShowFinishedPage(string finishText, bool success)
    {
      // The finished page uses its Header to show the final text, and Success records the outcome.
      this.FinishedPageViewModel.Header = finishText;
      this.FinishedPageViewModel.Success = success;
      this.SelectedPage = this.FinishedPageViewModel;
    }

    public override WizardPageViewModelBase SelectedPage
    {
      get => base.SelectedPage;
      set
      {
        // Reselecting the current page is a no-op and raises no change notification.
        if (base.SelectedPage == value)
          return;
        base.SelectedPage = value;
        this.RaisePropertyChanged(nameof (SelectedPage));
      }
    }

    public DateTime StartTime { get; private set; }

    public string Title
    {
      get => this._title;
      set
      {
        // Change notification is raised only when the title actually differs.
        if (!(this._title != value))
          return;
        this._title = value;
        this.RaisePropertyChanged(nameof (Title));
      }
    }
  }
}
