namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// Holds the application-wide MVVM settings; set by MVVMBootstrapper.
    /// </summary>
    public static class MVVMApplication
    {
        public static ViewDependencyManager ViewDependencyManager { get; internal set; }
    }
}
