using DevExpress.Mvvm.UI;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Binding that calls a command, when a key is pressed.
    /// </summary>
    public class KeyToCommand : DevExpress.Mvvm.UI.KeyToCommand
    {
        /// <summary>
        /// Converter that converts the event arguments into another object.
        /// </summary>
        public IEventArgsConverter EventArgsConverter
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="DevExpress.Mvvm.UI.KeyToCommand"/>
        /// </summary>
        protected override void Invoke(object sender, object eventArgs)
        {
            // Without a converter, the command receives the raw event arguments.
            if (EventArgsConverter != null)
                eventArgs = EventArgsConverter.Convert(sender, eventArgs);
            // CanExecute is not checked here, and a null Command throws.
            this.Command.Execute(eventArgs);
        }
    }
}
