/*
 * Backs a message box whose buttons all share one command. SetEnvironment builds a
 * DefaultMessageBoxButton around ButtonCommand for each identifier and raises change
 * notifications. A press stores the identifier and asks the window to close, and GetResult hands
 * it out afterwards. Closing the window directly is refused unless some button is flagged as
 * cancel, and then the first such button becomes the result.
 */
using VELVAVIK.Framework.WPF;
using System.Collections.Generic;
using System.Linq;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// View model of the default message box (DefaultMessageBoxView): shows text, caption and buttons and
    /// keeps the button pressed. When the user closes the window, the cancel button counts.
    /// </summary>
    public class DefaultMessageBoxViewModel : ViewModelBase, IMessageBoxViewModel
    {
        /// <summary>
        /// Keeps its initial value until a button is pressed or the window is closed while a cancel
        /// button exists.
        /// </summary>
        private ButtonIdentifier _result;

        public DefaultMessageBoxViewModel()
        {
            ButtonCommand = new DelegateCommand<ButtonIdentifier>(OnButtonPressed);
        }

        public string MessageText { get; private set; }

        public string Caption { get; private set; }

        public VELVAVIKSystemIcon Icon { get; private set; }

        public IList<DefaultMessageBoxButton> Buttons { get; private set; }

        /// <summary>
        /// The window can be closed only if there is a cancel button.
        /// </summary>
        public bool Cancelable
        {
            get { return Buttons != null && Buttons.Any(b => b.IsCancel); }
        }

        public DelegateCommand<ButtonIdentifier> ButtonCommand { get; private set; }

        public void SetEnvironment(string messageText, string caption, VELVAVIKSystemIcon icon, ButtonIdentifier[] buttons)
        {
            MessageText = messageText;
            Caption = caption;
            Icon = icon;
            // A null buttons array throws here, and duplicate identifiers become separate buttons.
            // Every button carries the same ButtonCommand, so any press reaches OnButtonPressed
            // with that button's own identifier.
            Buttons = buttons.Select(b => new DefaultMessageBoxButton(b, ButtonCommand)).ToList();

            RaisePropertyChanged(nameof(MessageText));
            RaisePropertyChanged(nameof(Caption));
            RaisePropertyChanged(nameof(Icon));
            RaisePropertyChanged(nameof(Buttons));
            // Cancelable is derived from Buttons, so it needs its own notification for bindings
            // that read it.
            RaisePropertyChanged(nameof(Cancelable));
        }

        public ButtonIdentifier GetResult()
        {
            return _result;
        }

        private void OnButtonPressed(ButtonIdentifier button)
        {
            _result = button;
            RaiseWindowClosing();
        }

        protected override void OnUserViewClosing(ViewClosingEventArgs args)
        {
            if (!Cancelable)
            {
                args.Cancel = true;
                return;
            }

            // With several cancel buttons, the first one in the given order wins.
            _result = Buttons.First(b => b.IsCancel).Identifier;
        }
    }

    /// <summary>
    /// A button of the default message box.
    /// </summary>
    public class DefaultMessageBoxButton
    {
        public DefaultMessageBoxButton(ButtonIdentifier identifier, DelegateCommand<ButtonIdentifier> command)
        {
            Identifier = identifier;
            Command = command;
        }

        public ButtonIdentifier Identifier { get; private set; }

        public string DisplayText
        {
            get { return Identifier.DisplayText; }
        }

        public bool IsDefault
        {
            get { return Identifier.DefaultOption.HasFlag(ButtonIdentifierOptions.Default); }
        }

        public bool IsCancel
        {
            get { return Identifier.DefaultOption.HasFlag(ButtonIdentifierOptions.DefaultCancel); }
        }

        public DelegateCommand<ButtonIdentifier> Command { get; private set; }
    }
}
