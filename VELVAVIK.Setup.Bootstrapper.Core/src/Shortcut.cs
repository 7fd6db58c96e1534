/*
 * Wraps an existing .lnk file through the Windows Script Host shortcut object, so its target and
 * working directory can be read, changed and written back. Instances are created only through
 * Find, which scans one directory level for shortcuts and can filter them with a predicate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IWshRuntimeLibrary;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public class Shortcut
    {
        /// <summary>
        /// Dateiname des Shortcuts.
        /// </summary>
        public string Filename { get; private set; }

        #region Properties

        private readonly IWshShortcut _shortcut;

        /// <summary>
        /// Vollständiger Pfad zur Anwendung, die aufgerufen wird, wenn der Benutzer die Verknüpfung ausführt.
        /// </summary>
        public string TargetPath { get { return _shortcut.TargetPath; } set { _shortcut.TargetPath = value; } }

        /// <summary>
        /// Ausführungs-bzw. Arbeitsverzeichnis eines Shortcut-Targets.
        /// </summary>
        public string WorkingDirectory { get { return _shortcut.WorkingDirectory; } set { _shortcut.WorkingDirectory = value; } }
        #endregion

        #region Construction

        private Shortcut(string filename)
        {
            // The file is checked first, so each instance wraps a shortcut file that exists at
            // construction time.
            if (!System.IO.File.Exists(filename))
            {
                throw new FileNotFoundException("Die Datei '" + filename + "' konnte nicht gefunden werden.", filename);
            }

            Filename = filename;
            WshShell wsh = new WshShell();
            _shortcut = (IWshShortcut)wsh.CreateShortcut(filename);
        }

        #endregion

        #region Methods

        public static IEnumerable<Shortcut> Find(string dir)
        {
            return Find(dir, null);
        }

        public static IEnumerable<Shortcut> Find(string dir, Func<Shortcut, bool> predicate)
        {
            // The Select is deferred: shortcut objects are created only when the result is
            // enumerated, and again on each enumeration. A file removed in between raises
            // FileNotFoundException at that point.
            IEnumerable<Shortcut> shortcuts = Directory.EnumerateFiles(dir, "*.lnk", SearchOption.TopDirectoryOnly).Select(s => new Shortcut(s));
            if (predicate != null)
            {
                return shortcuts.Where(predicate);
            }

            return shortcuts;
        }

        /// <summary>
        /// Changes made through TargetPath or WorkingDirectory stay on the COM object until this
        /// call writes them to the shortcut file.
        /// </summary>
        public void Save()
        {
            _shortcut.Save();
        }
        #endregion
    }
}
