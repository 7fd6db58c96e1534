using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public static class ZipHelper
    {
        /// <summary>
        /// Erstellt ein ZIP-Archiv mit den angegebenen Dateien (ohne Verzeichnisse) und ersetzt ein
        /// vorhandenes Archiv.
        /// </summary>
        /// <param name="zipFile">Pfad des Archivs.</param>
        /// <param name="files">Die zu packenden Dateien.</param>
        /// <param name="createDirectory">Legt das Verzeichnis des Archivs an, falls es fehlt.</param>
        public static void Create(string zipFile, IEnumerable<string> files, bool createDirectory)
        {
            if (createDirectory)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(zipFile)));
            }

            using (FileStream zipStream = new FileStream(zipFile, FileMode.Create, FileAccess.Write))
            using (ZipArchive archive = new ZipArchive(zipStream, ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    ZipArchiveEntry entry = archive.CreateEntry(Path.GetFileName(file));
                    entry.LastWriteTime = File.GetLastWriteTime(file);

                    // Protokolle können noch vom schreibenden Prozess geöffnet sein.
                    using (FileStream source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (Stream target = entry.Open())
                    {
                        source.CopyTo(target);
                    }
                }
            }
        }
    }
}
