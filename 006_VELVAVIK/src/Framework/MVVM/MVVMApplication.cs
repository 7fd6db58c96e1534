namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Hält die anwendungsweiten MVVM-Einstellungen; wird durch den MVVMBootstrapper gesetzt.
    /// </summary>
    public static class MVVMApplication
    {
        public static ViewDependencyManager ViewDependencyManager { get; internal set; }
    }
}
