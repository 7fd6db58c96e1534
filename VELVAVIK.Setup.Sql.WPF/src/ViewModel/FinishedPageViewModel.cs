/*
 * Backs the wizard's final page, which shows a success icon or a failure icon depending on
 * Success. When the install succeeded and the display type is not Full, the page asks the wizard
 * to close as soon as its view loads. On quit, the page sets the Burn exit code from Success and,
 * if the shared model says a restart is required, asks whether to restart now.
 */
using System;
using VELVAVIK.Framework.MVVM;
using VELVAVIK.Framework.WPF;
using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Bootstrapper.Core.UI;

namespace VELVAVIK.Setup.Sql.WPF.ViewModel
{
    public class FinishedPageViewModel : WizardPageViewModelBase
    {
        private readonly BurnContext _context;
        private readonly BurnInfoService _infoService;
        private readonly SqlServerModel _model;

        private bool _success;

        public FinishedPageViewModel(BurnContext context, BurnInfoService infoService, SqlServerModel model)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _infoService = infoService;
            _model = model ?? throw new ArgumentNullException(nameof(model));

            // Only Finish is offered, and Quit returns true in every case, so closing from this
            // page always proceeds.
            this.ShowFinish = true;
            this.CanFinish = true;
        }

        /// <summary>
        /// In every display type but Full a successful install closes the window without user
        /// input. A failed one stays open.
        /// </summary>
        protected override void OnViewLoaded(bool isFirstViewLoaded)
        {
            if (Success && _infoService.DisplayType != VELVAVIK.Setup.Bootstrapper.Core.UIDisplayType.Full)
            {
                WizardViewModel parentVM = (WizardViewModel)VisibleParentViewModel;
                // Closing is requested through the parent wizard rather than by this page
                // directly.
                parentVM.RaiseWindowClosing();
            }
        }

        /// <summary>
        /// Sets Success only on success; the page is otherwise shown only after a cancel, which is
        /// a user exit. The restart prompt comes after the exit code so it cannot change the code.
        /// </summary>
        public override bool Quit()
        {
            _context.ExitCode = Success ? BurnExitCode.Success : BurnExitCode.UserExit;

            if (_model.IsRestartRequired)
            {
                if (ShowYesNoMessageBox("Möchten Sie jetzt einen Neustart durchführen?", Program.AppName, VELVAVIKSystemIcon.Question) == ButtonIdentifier.Yes)
                {                   
                    _context.Restart = true;
                }
            }

            return true;
        }

        public override string Header
        {
            get
            {
                return base.Header;
            }
            set
            {
                if (base.Header != value)
                {
                    base.Header = value;
                    RaisePropertyChanged(nameof(Header));
                }
            }
        }

        public bool Success
        {
            get
            {
                return _success;
            }
            set
            {
                if (_success != value)
                {
                    _success = value;
                    RaisePropertyChanged(nameof(Success));
                    // The two icon properties are derived from Success and always have opposite
                    // values, so their change notifications are raised here as well.
                    RaisePropertyChanged(nameof(IsSuccessIconVisible));
                    RaisePropertyChanged(nameof(IsFailedIconVisible));
                }
            }
        }

        public bool IsSuccessIconVisible
        {
            get
            {
                return Success;
            }
        }

        public bool IsFailedIconVisible
        {
            get
            {
                return !(Success);
            }
        }
    }
}
