using System;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    /// <summary>
    /// Names the host class of an application host assembly, e.g.
    /// [assembly: AppHost(typeof(Program), "Main", "MutexName")]. The type needs a public
    /// constructor taking a BurnContext, and the startup method must be public and take a string[].
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class AppHostAttribute : Attribute
    {
        public Type Type { get; private set; }
        public string StartupMethodName { get; private set; }
        public string MutexName { get; private set; }

        public AppHostAttribute(Type type, string startupMethodName, string mutexName)
        {
            Type = type;
            StartupMethodName = startupMethodName;
            MutexName = mutexName;
        }
    }
}
