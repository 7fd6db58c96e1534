// Stand-in for IWshRuntimeLibrary.WshShell and IWshShortcut (the COM interop assembly generated
// from wshom.ocx, Windows only). It reaches the real Windows Script Host object "WScript.Shell"
// through late binding, so on Windows shortcuts are read and saved for real. Where that COM object
// does not exist or the system is not Windows (e.g. Linux/Mono), creating a WshShell throws
// PlatformNotSupportedException.
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string WorkingDirectory { get; set; }

        void Save();
    }

    public class WshShell
    {
        private readonly object _shell;

        public WshShell()
        {
            Type shellType = Environment.OSVersion.Platform == PlatformID.Win32NT ? Type.GetTypeFromProgID("WScript.Shell") : null;
            if (shellType == null)
            {
                throw new PlatformNotSupportedException("Windows Script Host (WScript.Shell) ist auf diesem System nicht verfügbar; Verknüpfungen (.lnk) können nicht gelesen oder gespeichert werden.");
            }

            _shell = Activator.CreateInstance(shellType);
        }

        /// <summary>
        /// Opens the shortcut file, or a new empty shortcut if the file does not exist.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(Invoke(_shell, "CreateShortcut", BindingFlags.InvokeMethod, pathLink));
        }

        private static object Invoke(object target, string name, BindingFlags flags, params object[] args)
        {
            return target.GetType().InvokeMember(name, flags, null, target, args);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly object _shortcut;

            public WshShortcut(object shortcut)
            {
                _shortcut = shortcut;
            }

            public string TargetPath
            {
                get { return (string)Invoke(_shortcut, "TargetPath", BindingFlags.GetProperty); }
                set { Invoke(_shortcut, "TargetPath", BindingFlags.SetProperty, value); }
            }

            public string WorkingDirectory
            {
                get { return (string)Invoke(_shortcut, "WorkingDirectory", BindingFlags.GetProperty); }
                set { Invoke(_shortcut, "WorkingDirectory", BindingFlags.SetProperty, value); }
            }

            public void Save()
            {
                Invoke(_shortcut, "Save", BindingFlags.InvokeMethod);
            }
        }
    }
}
