/*
 * Sets up the WPF application's dependency injection container, startup and fallback error
 * handling. The constructor registers the message box service, the views and their view models as
 * singletons and builds the provider. It also hooks unhandled dispatcher exceptions, which are
 * shown in a Yes/No error box whose text can be copied to the clipboard. OnStartup applies the
 * theme and then resolves and shows MainWindow; MainWindow's constructor receives its view model
 * from the same container.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using Microsoft.Extensions.DependencyInjection;
using VELVAVIK.Server.Configurator.UI.ViewModels;
using VELVAVIK.Server.Configurator.UI.Views;

namespace VELVAVIK.Server.Configurator.UI
{
    public partial class App : Application
    {
        private readonly ServiceProvider _serviceProvider;

        public App()
        {
            ClearAutomationEventsHelper.IsEnabled = false;

            ServiceCollection services = new ServiceCollection();
            ConfigureServices(services);

            // The provider is built here, before OnStartup or the exception handler run, because
            // both resolve services from it.
            _serviceProvider = services.BuildServiceProvider();
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            IMessageBoxService messageBoxService = _serviceProvider.GetService<IMessageBoxService>();

            string caption = "Unerwarteter Fehler";
            string message = e.Exception.ToString() + Environment.NewLine + Environment.NewLine + "Wollen Sie den Fehler in die Zwischenablage kopieren?";

            // No is passed as the default result, and the text is copied only on an explicit Yes.
            if (messageBoxService.ShowMessage(message, caption, MessageButton.YesNo, MessageIcon.Error, MessageResult.No) == MessageResult.Yes)
            {
                // Copies the whole displayed text, including the trailing question.
                Clipboard.SetText(message);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ApplicationThemeHelper.ApplicationThemeName = "Win10Light";

            // Resolving MainWindow also creates MainWindowViewModel through constructor injection.
            _serviceProvider.GetService<MainWindow>().Show();
        }

        private void ConfigureServices(ServiceCollection services)
        {
            // Singletons mean each type resolves to one shared instance for the application's
            // lifetime.
            services.AddSingleton<IMessageBoxService, DXMessageBoxService>();
            services.AddSingleton<MainWindow>();
            services.AddSingleton<MainWindowViewModel>();
            services.AddSingleton<DmsPlusView>();
            services.AddSingleton<DmsPlusViewModel>();
            services.AddSingleton<DmsPlusConfigurator>();
        }
    }
}
