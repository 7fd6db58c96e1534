using System;
using System.Windows.Input;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Provides a base implementation for decorating a <see cref="IUICommand"/>.
    /// </summary>
    public abstract class UICommandDecorator : IUICommand
    {
        /// <summary>
        /// The owner command of this decorator
        /// </summary>
        public virtual IUICommand Inner { get; }

        /// <summary>
        /// Creates new instance of type <see cref="UICommandDecorator"/>.
        /// </summary>
        /// <param name="inner"></param>
        public UICommandDecorator(IUICommand inner)
        {
            // Every member forwards to Inner with no null check, so a null inner command fails on
            // first use rather than here.
            Inner = inner;
        }

        /// <summary>
        /// <see cref="IUICommand"/>
        /// </summary>
        public virtual Key Key
        {
            get { return Inner.Key; }
            // The key is stored on the inner command, so every decorator wrapping the same command
            // sees the change.
            set { Inner.Key = value; }
        }

        /// <summary>
        /// <see cref="IUICommand"/>
        /// </summary>
        public virtual ModifierKeys Modifiers
        {
            get { return Inner.Modifiers; }
            set { Inner.Modifiers = value; }
        }

        /// <summary>
        /// <see cref="IUICommand"/>
        /// </summary>
        public virtual string InputGestureText => Inner.InputGestureText;

        /// <summary>
        /// <see cref="IUICommand"/>
        /// </summary>
        public virtual string Text { get { return Inner.Text; } set { Inner.Text = value; } }

        /// <summary>
        /// <see cref="IUICommand"/>
        /// </summary>
        public virtual string ToolTipText { get { return Inner.ToolTipText; } set { Inner.ToolTipText = value; } }

        /// <summary>
        /// <see cref="ICommand"/>
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // The handler is registered on the inner command, so a handler added here must be
            // removed through the same inner command to be released.
            add
            {
                Inner.CanExecuteChanged += value;
            }

            remove
            {
                Inner.CanExecuteChanged -= value;
            }
        }

        /// <summary>
        /// <see cref="ICommand"/>
        /// </summary>
        public virtual void RaiseCanExecuteChanged()
        {
            // The notification is raised by the inner command, which is where subscribers added
            // through this decorator are registered.
            Inner.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// <see cref="ICommand"/>
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return Inner.CanExecute(parameter);
        }

        /// <summary>
        /// <see cref="ICommand"/>
        /// </summary>
        public virtual void Execute(object parameter)
        {
            Inner.Execute(parameter);
        }
    }
}
