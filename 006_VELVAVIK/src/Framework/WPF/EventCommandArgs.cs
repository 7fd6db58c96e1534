namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Argument eines DelegateCommand, das ExecuteCommandAction aus den Ereignis-Argumenten und dem CommandParameter packt.
    /// </summary>
    public class EventCommandArgs<TEventArgs>
    {
        public EventCommandArgs(TEventArgs eventArgs, object commandParameter)
        {
            EventArgs = eventArgs;
            CommandParameter = commandParameter;
        }

        public TEventArgs EventArgs { get; private set; }

        public object CommandParameter { get; private set; }
    }
}
