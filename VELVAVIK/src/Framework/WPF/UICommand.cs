using System;
using System.Windows.Input;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Defines an action (button, menu item etc.) executed from the UI.
    /// </summary>
    public abstract class UICommand : ObservableObject, IUICommand
    {
        private Key _key;
        private ModifierKeys _modifiers;
        private string _toolTipText;
        private string _text;

        /// <summary>
        /// <see cref="ICommand"/>
        /// </summary>
        public abstract event EventHandler CanExecuteChanged;

        /// <summary>
        /// <see cref="ICommand"/>
        /// </summary>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// <see cref="ICommand"/>
        /// </summary>
        public abstract void Execute(object parameter);

        /// <summary>
        /// <see cref="ICommand"/>
        /// </summary>
        public abstract void RaiseCanExecuteChanged();

        /// <summary>
        /// The keyboard shortcut of the command.
        /// </summary>
        public virtual Key Key
        {
            get { return _key; }
            set
            {
                _key = value;
                base.RaisePropertyChanged(nameof(Key));
                // InputGestureText is computed from the key, so bindings to it must also be told
                // that it changed.
                base.RaisePropertyChanged(nameof(InputGestureText));
            }
        }

        /// <summary>
        /// The modifiers that needs to be pressed to execute <see cref="Key"/>.
        /// </summary>
        public virtual ModifierKeys Modifiers
        {
            get { return _modifiers; }
            set
            {
                _modifiers = value;
                base.RaisePropertyChanged(nameof(Modifiers));
                // The modifiers feed InputGestureText, so it is raised here as well.
                base.RaisePropertyChanged(nameof(InputGestureText));
            }
        }

        /// <summary>
        /// The input gesture of the command.
        /// </summary>
        public virtual string InputGestureText => KeyGestureHelper.ModifierToText[_modifiers] + (_key == Key.None?string.Empty:_key.ToString());

        /// <summary>
        /// The tooltip text of the command.
        /// </summary>
        public virtual string ToolTipText
        {
            get { return _toolTipText; }
            set { _toolTipText = value;
                base.RaisePropertyChanged(nameof(ToolTipText));
            }
        }

        /// <summary>
        /// The text of the command. E.g. Copy
        /// </summary>
        public virtual string Text
        {
            get { return _text; }
            set { _text = value;
                base.RaisePropertyChanged(nameof(Text));
            }
        }
    }
}
