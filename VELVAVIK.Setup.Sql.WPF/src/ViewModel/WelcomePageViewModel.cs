/*
 * Runs the first wizard page. When the view loads, it checks machine-wide requirements and asks
 * for confirmation on a domain controller. It then lists the SQL Server packages whose technical
 * requirements hold, and marks and selects the last one. Outside the Full display type it starts
 * installing immediately. The install command checks the chosen package's special requirements,
 * stores the package in the SqlServerModel shared with the other pages, and switches the parent
 * wizard to the progress page. All failures are routed to the wizard's error page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VELVAVIK.Framework.MVVM;
using VELVAVIK.Framework.WPF;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Bootstrapper.Core.UI;
using VELVAVIK.Setup.Sql.WPF.Enum;
using VELVAVIK.Setup.Sql.WPF.Properties;
using VELVAVIK.Setup.Sql.WPF.Requirement;
using VELVAVIK.Setup.Sql.WPF.Service;
using VELVAVIK.Setup.Sql.WPF.ViewObject;

namespace VELVAVIK.Setup.Sql.WPF.ViewModel
{
  public class WelcomePageViewModel : WizardPageViewModelBase
  {
    private readonly BurnContext _context;
    private readonly Bundle _bundle;
    private readonly BurnInfoService _infoService;
    private readonly SqlServerModel _model;
    private ObservableCollection<SqlServerVO> _sqlServers;
    private SqlServerVO _selectedSqlServer;

    private const string DOMAIN_CONTROLLER_EXCLAMATION_MESSAGE = "Bei diesem Computer handelt es sich um einen Domänencontroller. Die Installation des\r\nMicrosoft SQL Servers auf einem Domänencontroller wird nicht empfohlen!\r\n\r\nMöchten Sie die Installation trotzdem durchführen?";

    public WelcomePageViewModel(BurnContext context, Bundle bundle, BurnInfoService infoService, SqlServerModel model)
      : base()
    {
      this._context = context != null ? context : throw new ArgumentNullException("context");
      this._bundle = bundle != null ? bundle : throw new ArgumentNullException("bundle");
      this._infoService = infoService != null ? infoService : throw new ArgumentNullException("infoService");
      this._model = model;
      this.Header = "Willkommen im Installationsprogramm für Microsoft SQL Server Express.";
      this.InstallCommand = new DelegateCommand(this.InstallCommandHandler);
    }

    /// <summary>
    /// Wird bei Schliessen der Seite oder des Fensters aufgerufen.
    /// </summary>
    /// <returns>True wenn das Beenden erlaubt werden soll, sosnt False.</returns>
    public override bool Quit()
    {
      // Sets the exit code before agreeing to close. Because it always returns true, closing from
      // this page is never blocked and always reports a user exit.
      this._context.ExitCode = BurnExitCode.UserExit;
      return true;
    }

    private void InstallCommandHandler()
    {
      // This is the package chosen in OnViewLoaded, or whatever the view later assigned through
      // SelectedSqlServer.
      SqlServer server = this.SelectedSqlServer.Server;
      WizardViewModel parentViewModel = (WizardViewModel) this.VisibleParentViewModel;
      string errorText;
      // When the check fails, the model keeps its previous package and the error page shows the
      // text, with logs and the region-settings link both hidden.
      if (!server.SpecialRequirementsFullfilled(out errorText))
      {
        parentViewModel.ShowErrorPage(errorText, false, false);
      }
      else
      {
        // Written before the page switch, into the same model instance the wizard handed to the
        // progress page.
        this._model.SqlServer = server;
        parentViewModel.SelectedPage = parentViewModel.ProgressPageViewModel;
      }
    }

    protected override void OnViewLoaded(bool isFirstViewLoaded)
    {
      base.OnViewLoaded(isFirstViewLoaded);
      // Any exception below, including one from the automatic install, ends on the error page
      // through the exception overload, which adds error codes.
      try
      {
        // On failure CheckBasicRequirements has already shown the error page, so nothing more is
        // done here.
        if (!this.CheckBasicRequirements())
        {
          return;
        }
        // On a domain controller the user is asked whether to go on; anything but Yes closes the
        // setup.
        if (WindowsOSHelper.GetOSProductType() == OSProductType.Server_DomainController && this.ShowYesNoMessageBox(WelcomePageViewModel.DOMAIN_CONTROLLER_EXCLAMATION_MESSAGE, "Warnung", VELVAVIKSystemIcon.Exclamation) != ButtonIdentifier.Yes)
        {
          ((WizardViewModel) this.VisibleParentViewModel).RaiseWindowClosing();
          return;
        }
        // The list is filtered lazily: TechnicalRequirementsFullfilled runs again each time
        // suitableServers is enumerated, once for Any and again for Select.
        IEnumerable<SqlServer> suitableServers = new List<SqlServer>()
        {
          new SQL2016_SP2_64(this._bundle),
          new SQL2017_64(this._bundle),
          new SQL2019_64(this._bundle),
          new SQL2022_64(this._bundle)
        }.Where(s => s.TechnicalRequirementsFullfilled());
        if (suitableServers.Any())
        {
          this.SqlServers = new ObservableCollection<SqlServerVO>(suitableServers.Select(s => new SqlServerVO(s)));
          // The list keeps the order 2016, 2017, 2019, 2022, so the last entry is the newest
          // package that passed. For example, if only 2016 and 2017 qualify, 2017 is marked and
          // selected.
          SqlServerVO sqlServerVo = this.SqlServers.Last<SqlServerVO>();
          // The Recommended setter also raises DisplayName's change notification, so the label
          // updates to include " (empfohlen)".
          sqlServerVo.Recommended = true;
          this.SelectedSqlServer = sqlServerVo;
          // Every display type but Full (an unattended run) starts the installation on its own;
          // the Full display type waits for the user to press Install.
          if (this._infoService.DisplayType == UIDisplayType.Full)
            return;
          // Runs the same handler as the button, so the special-requirement check still applies to
          // the automatic path.
          this.InstallCommand.Execute(null);
        }
        else
          ((WizardViewModel) this.VisibleParentViewModel).ShowErrorPage("Es konnte keine SQL-Version gefunden werden, welche auf Ihrem System installiert werden kann.", false, false);
      }
      catch (Exception ex)
      {
        ((WizardViewModel) this.VisibleParentViewModel).ShowErrorPage(ex, false, false);
      }
    }

    /// <summary>
    /// Builds the checks in a fixed order and stops at the first one that fails, showing its text
    /// on the error page and returning false. The instance and locale checks are always included;
    /// the RAM, processor, workstation and domain checks can each be skipped through
    /// Program.Parameters.
    /// </summary>
    private bool CheckBasicRequirements()
    {
      List<IRequirement> requirementList = new List<IRequirement>()
      {
        new VELVAVIKSqlInstanceNotInstalled()
      };
      if (!Program.Parameters.SkipRAMMinimumCheck)
      {
        requirementList.Add(new RAMMinimumRequirement());
      }
      if (!Program.Parameters.SkipLogicalProcessorsMinimumCheck)
      {
        requirementList.Add(new LogicalProcessorsMinimumRequirement());
      }
      if (!Program.Parameters.SkipWorkstationCheck)
      {
        requirementList.Add(new IsNotWorkstationRequirement());
      }
      if (!Program.Parameters.SkipDomainCheck)
      {
        requirementList.Add(new IsInDomainRequirement());
      }
      requirementList.Add(new IsSystemLocale_deDE());
      foreach (IRequirement requirement in requirementList)
      {
        if (!requirement.IsFullfilled())
        {
          WizardViewModel parentViewModel = (WizardViewModel) this.VisibleParentViewModel;
          // Only a failed locale check shows the region-settings hyperlink on the error page.
          if (requirement is IsSystemLocale_deDE)
          {
            parentViewModel.ShowErrorPage(requirement.NotFullfilledText, false, true);
          }
          else
          {
            parentViewModel.ShowErrorPage(requirement.NotFullfilledText, false, false);
          }
          return false;
        }
      }
      return true;
    }

    public override string Header
    {
      get => base.Header;
      set
      {
        if (base.Header == value)
          return;
        base.Header = value;
        this.RaisePropertyChanged(nameof (Header));
      }
    }

    public ObservableCollection<SqlServerVO> SqlServers
    {
      get => this._sqlServers;
      set
      {
        if (this._sqlServers == value)
          return;
        this._sqlServers = value;
        this.RaisePropertyChanged(nameof (SqlServers));
      }
    }

    public SqlServerVO SelectedSqlServer
    {
      get => this._selectedSqlServer;
      set
      {
        if (this._selectedSqlServer == value)
          return;
        this._selectedSqlServer = value;
        this.RaisePropertyChanged(nameof (SelectedSqlServer));
      }
    }

    /// <summary>
    /// Assigned once in the constructor; OnViewLoaded may also execute it without user input.
    /// </summary>
    public ICommand InstallCommand { get; private set; }
  }
}
