/*
 * Computes a file's MD5 hash and returns it as lowercase hexadecimal text, used by the upload as
 * its checksum header.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Generate a MD5 check sum.
    /// </summary>
    public static class MD5Helper
    {
        /// <summary>
        /// Berechnet die Prüfsumme einer Datei.
        /// </summary>
        /// <param name="file">Datei</param>
        /// <returns>Prüfsumme</returns>
        internal static string ComputeMD5Hash(string file)
        {
            // Both the MD5 instance and the stream are disposed by the time the string is
            // returned.
            using (var md5 = MD5.Create())
            {
                // FileShare.ReadWrite lets the file be hashed while other handles keep it open for
                // reading or writing.
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var hash = md5.ComputeHash(stream);

                    var sb = new StringBuilder();
                    foreach (byte b in hash)
                    {
                        sb.Append(b.ToString("x"));
                    }
                    return sb.ToString();
                }
            }
        }
    }
}
