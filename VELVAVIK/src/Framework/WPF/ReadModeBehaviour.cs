namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// How a control's IsEnabled binding behaves in read mode.
    /// </summary>
    public enum ReadModeBehaviour
    {
        /// <summary>
        /// Outside this or that. Inside this or that would be normal
        /// </summary>
        Default = 0,
        /// <summary>
        /// If the bindable-property IsEnabled is true, then use the bindable property. Otherwise Unbind the
        /// property and set it false.
        /// </summary>
        UnboundEnabledToReadMode,
        /// <summary>
        /// Keep the binding from property Enabled, but set the property to false (if it was true), or return the bindingvalue
        /// </summary>
        BindEnabledToReadMode
    }
}
