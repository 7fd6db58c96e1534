/*
 * Entry point of a Burn bootstrapper UI for the SQL Server setup. The constructor stores the Burn
 * context in static fields and builds an info service and a logger from it. Main then either shows
 * a help window or parses the arguments, loads the bundle and runs the wizard window on a WPF
 * dispatcher loop. Parameters and AppName are static so other classes can read them, and the error
 * and finished pages use AppName as their message box caption. An exception in Main is logged and
 * shown on the wizard's error page if the window exists, or in a message box otherwise; either way
 * the exit code is set to failure.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using VELVAVIK.Core.WPF.SharedUI.Controls;
using VELVAVIK.Framework.MVVM;
using VELVAVIK.Framework.WPF;
using VELVAVIK.Framework.WPF.Controls;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core;
using VELVAVIK.Setup.Bootstrapper.Core.UI;
using VELVAVIK.Setup.Sql.WPF;
using VELVAVIK.Setup.Sql.WPF.Helper;
using VELVAVIK.Setup.Sql.WPF.Parameter;
using VELVAVIK.Setup.Sql.WPF.Properties;
using VELVAVIK.Setup.Sql.WPF.ViewModel;
using VELVAVIK.Setup.Sql.WPF.Views;

namespace VELVAVIK.Setup.Sql.WPF
{
    public sealed class Program
    {
        public static InputParameters Parameters { get; private set; }
        private static BurnContext _context;
        private static BurnInfoService _infoService;
        private static ILogger _logger;
        private Bundle _bundle;
        /// <summary>
        /// With no info service yet, the null-conditional yields null and the name is just "
        /// Setup".
        /// </summary>
        public static string AppName { get { return _infoService?.BundleName + " Setup"; } }
        static Program()
        {
            ClearAutomationEventsHelper.IsEnabled = false;
        }

        public Program(BurnContext context)
        {
            // The context and services go into static fields, so AppName and the catch block of
            // Main can reach them; Main needs this constructor to have run first.
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _infoService = new BurnInfoService(_context);
            _logger = new BurnLogger(_context);
        }

        public void Main(string[] args)
        {
            try
            {
                // When help is requested, only the help window is shown: Parameters stays unset,
                // no bundle is loaded and the exit code is not touched here.
                if (_infoService.ShowHelp)
                {
                    ShowHelp();
                    return;
                }

                Parameters = ArgumentsParser.Parse<InputParameters>(args);

                BurnEventsLogger burnLogger = new BurnEventsLogger(_context, _logger);

                var initializer = new BurnBundleInitializer<Bundle>(_context, _logger);
                _bundle = initializer.GetBundle();

                RunUI();
            }
            catch (Exception e)
            {
                _logger.WriteEntry(LogEntryType.Error, e);
                string messageBoxText = $"Es ist folgender Fehler aufgetreten:{Environment.NewLine}{Environment.NewLine}{e.Message}";

                // Both fields are set only inside RunUI, so an exception raised before the wizard
                // window exists falls back to a plain message box.
                if (_wizardVM != null && _wizardWindow != null)
                {
                    _wizardVM.ShowErrorPage(messageBoxText);
                    // The exception has left Dispatcher.Run, so the loop runs again to show the
                    // error page until the window is closed.
                    if (_wizardWindow.IsVisible)
                    {
                        Dispatcher.Run();
                    }
                }
                else
                {
                    MessageBox.Show(messageBoxText, AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // Failure is set after the error has been shown, which includes after the error
                // page's dispatcher loop has ended.
                _context.ExitCode = BurnExitCode.Failure;
            }
        }

        private WizardViewModel _wizardVM;
        private Window _wizardWindow;
        private void RunUI()
        {
            // WPF allows one Application per AppDomain and a second instance would throw, so App
            // is created only when none exists yet.
            if (Application.Current == null)
            {
                new App();
            }

            var viewDependencyManager = CreateViewDependencyManager();
            // Views must be mapped to their view models before the bootstrapper runs the wizard,
            // so that each page finds its view.
            MVVMBootstrapper.Initialize(viewDependencyManager);

            _wizardVM = new WizardViewModel(_context, _bundle, _infoService, _logger) { Title = AppName };
            _wizardWindow = MVVMBootstrapper.Run(_wizardVM);
            // The handle is read after Run returns the window; the progress page passes it to
            // SqlInstaller on its first view load.
            _wizardVM.ProgressPageViewModel.SetMainWindowHandle(_wizardWindow);

            // Blocks until the dispatcher shuts down, which WizardView triggers once its window
            // has closed.
            Dispatcher.Run();
        }

        private ViewDependencyManager CreateViewDependencyManager()
        {
            var viewDependencyManager = new ViewDependencyManager(null);

            viewDependencyManager.AddViewTypeMapping(typeof(WizardView), typeof(WizardViewModel));
            viewDependencyManager.AddViewTypeMapping(typeof(WelcomePageView), typeof(WelcomePageViewModel));
            viewDependencyManager.AddViewTypeMapping(typeof(ProgressPageView), typeof(ProgressPageViewModel));
            viewDependencyManager.AddViewTypeMapping(typeof(FinishedPageView), typeof(FinishedPageViewModel));
            viewDependencyManager.AddViewTypeMapping(typeof(ErrorPageView), typeof(ErrorPageViewModel));

            return viewDependencyManager;
        }

        private void ShowHelp()
        {
            HelpWindow helpWindow = new HelpWindow();
            helpWindow.ShowDialog();
        }
    }
}
