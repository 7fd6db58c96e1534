namespace VELVAVIK.Framework.WPF
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using System.Windows.Input;

    // ReSharper disable PossibleInterfaceMemberAmbiguity
    public interface IAsyncDelegateCommand<T> : IUICommand, ICommand
    {
        /// <summary>
        /// The task completes when the async work finishes; Execute must not be used to start it.
        /// </summary>
        Task ExecuteAsync(T parameter);

        /// <summary>
        /// Typed check for whether the command can run with this parameter.
        /// </summary>
        bool CanExecute(T parameter);

        // ReSharper disable UnusedMemberInSuper.Global
        // ReSharper disable UnusedMember.Global
        bool IsRunning { get; }

        /// <summary>
        /// Raised when IsRunning changes, at start and at end of a run.
        /// </summary>
        event EventHandler IsRunningChanged;

        /// <summary>
        /// Task for the current or last run.
        /// </summary>
        Task CompleteTask { get; }
        // ReSharper restore UnusedMember.Global
        // ReSharper restore UnusedMemberInSuper.Global

        /// <summary>
        /// When called synchron, the async method will not be executed
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("It´s not obsolete, but must not be executed synchron.", true)]
        new void Execute(object parameter);

        /// <summary>
        /// Returns this command typed as the generic interface, so calls can be chained.
        /// </summary>
        new IAsyncDelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression);
    }

    // ReSharper restore PossibleInterfaceMemberAmbiguity
}
