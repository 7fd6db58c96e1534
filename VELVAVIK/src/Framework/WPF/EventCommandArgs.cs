namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// DelegateCommand argument that ExecuteCommandAction packs from the event args and the
    /// CommandParameter.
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
