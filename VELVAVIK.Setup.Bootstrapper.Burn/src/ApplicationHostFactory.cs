/*
 * Resolves and instantiates the hosted application named in configuration. The app host section
 * gives an assembly name; that assembly is loaded, and its AppHostAttribute supplies a type, a
 * startup method name and a mutex name. The type is then constructed with the BurnContext. The
 * startup method is looked up but not invoked; it and the mutex name go back to the caller through
 * out parameters.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Reflection;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    class ApplicationHostFactory
    {
        #region Methods
        /// <summary>
        /// Both lookups happen before any instance exists, so the type's constructor runs only
        /// after the attribute and the method are found. A missing attribute throws
        /// MissingAttributeException. A missing public method taking one string[] throws
        /// StartupMethodNotFoundException.
        /// </summary>
        public object Create(BurnContext context, out MethodInfo method, out string mutexName)
        {
            Type type;
            string startupMethodName;

            var myApplicationHostConfig = AppHostConfigParser.GetAppHostSection();
            if (!GetHostDetailsFromAssembly(myApplicationHostConfig.AssemblyName, out type, out startupMethodName, out mutexName))
            {
                throw new MissingAttributeException();
            }

            method = type.GetMethod(startupMethodName, new[] { typeof(string[]) });

            if (method == null)
            {
                throw new StartupMethodNotFoundException("Die Start-Methode " + startupMethodName + " ist nicht verfügbar.");
            }

            return Activator.CreateInstance(type, context);
        }

        private static bool GetHostDetailsFromAssembly(string assemblyName, out Type type, out string startupMethodName, out string mutexName)
        {
            var asm = AppDomain.CurrentDomain.Load(assemblyName);
            // If the configured assembly is this one, it counts as having no attribute, and Create
            // throws MissingAttributeException.
            if (!Assembly.GetExecutingAssembly().Equals(asm))
            {
                var attr = (AppHostAttribute[])asm.GetCustomAttributes(typeof(AppHostAttribute), false);
                if (attr != null && attr.Length > 0)
                {
                    // When several AppHostAttributes are declared, only the first one is used.
                    type = attr[0].Type;
                    startupMethodName = attr[0].StartupMethodName;
                    mutexName = attr[0].MutexName;
                    return true;
                }
            }
            type = null;
            startupMethodName = null;
            mutexName = null;
            return false;
        }
        #endregion
    }
}
