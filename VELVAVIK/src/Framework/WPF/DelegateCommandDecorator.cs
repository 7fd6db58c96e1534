using System;
using System.Linq.Expressions;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Providers base implementation for decorating a <see cref="IDelegateCommand{T}"/>.
    /// </summary>
    /// <typeparam name="T">The type of the commands parameter.</typeparam>
    public abstract class DelegateCommandDecorator<T> : UICommandDecorator, IDelegateCommand<T>
    {
        /// <summary>
        /// The command that owns this decorator.
        /// </summary>
        public new  IDelegateCommand<T> Inner => (IDelegateCommand<T>)base.Inner;

        /// <summary>
        /// Create new instance of type <see cref="DelegateCommandDecorator{T}"/>.
        /// </summary>
        /// <param name="command"></param>
        public DelegateCommandDecorator(IDelegateCommand<T> command) : base(command)
        {
        }

        /// <summary>
        /// <see cref="IDelegateCommand{T}"/>
        /// </summary>
        public virtual IDelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            // This returns the inner command, not this decorator, so any later calls chained on
            // the result skip this decorator's overrides.
            return this.Inner.ObservesProperty(propertyExpression);
        }

        /// <summary>
        /// <see cref="IDelegateCommand{T}"/>
        /// </summary>
        public virtual void Execute(T parameter)
        {
            // Subclasses that override this to add behaviour should call base so the inner command
            // still runs.
            this.Inner.Execute(parameter);
        }

        /// <summary>
        /// <see cref="IDelegateCommand{T}"/>
        /// </summary>
        public virtual bool CanExecute(T parameter)
        {
            // The decorator only permits execution when the inner command does, unless a subclass
            // overrides this.
            return this.Inner.CanExecute(parameter);
        }
    }

    /// <summary>
    /// Providers base implementation for decorating a <see cref="IDelegateCommand"/>.
    /// </summary>
    public abstract class DelegateCommandDecorator : DelegateCommandDecorator<object>, IDelegateCommand
    {
        /// <summary>
        /// The command that owns this decorator.
        /// </summary>
        public new IDelegateCommand Inner => (IDelegateCommand)base.Inner;

        /// <summary>
        /// Create new instance of type <see cref="DelegateCommandDecorator"/>.
        /// </summary>
        /// <param name="command"></param>
        public DelegateCommandDecorator(IDelegateCommand command) : base(command)
        {
        }

        /// <summary>
        /// <see cref="IDelegateCommand"/>
        /// </summary>
        public virtual IDelegateCommand ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            // Like the generic overload, this returns the inner command, so chained calls bypass
            // the decorator.
            return this.Inner.ObservesProperty(propertyExpression);
        }

        /// <summary>
        /// <see cref="IDelegateCommand"/>
        /// </summary>
        public virtual void Execute()
        {
            // The parameterless call goes directly to the inner command's own parameterless
            // Execute and does not pass through Execute(T) of this decorator.
            this.Inner.Execute();
        }

        /// <summary>
        /// <see cref="IDelegateCommand"/>
        /// </summary>
        public virtual bool CanExecute()
        {
            // This goes directly to the inner command's parameterless CanExecute, so an override
            // of CanExecute(T) does not affect it.
            return this.Inner.CanExecute();
        }
    }
}
