using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Öffnet E-Mails im Standard-Mailprogramm.
    /// </summary>
    public static class MailHelper
    {
        /// <summary>
        /// Name der Einstellung (appSettings) mit der E-Mail-Adresse der VELVAVIK-Technik.
        /// </summary>
        private const string TECHNIK_ADDRESS_SETTING = "VELVAVIKTechnikMailAddress";
        /// <summary>
        /// Used when the setting is missing, empty or whitespace only.
        /// </summary>
        private const string DEFAULT_TECHNIK_ADDRESS = "technik@vendor.example";

        /// <summary>
        /// Öffnet eine neue, noch nicht gesendete E-Mail an die VELVAVIK-Technik mit HTML-Text und
        /// Anhängen im Standard-Mailprogramm. Die E-Mail wird als .eml-Datei (X-Unsent) im
        /// Temp-Verzeichnis abgelegt und geöffnet; gesendet wird sie vom Benutzer.
        /// </summary>
        public static void OpenMailToVELVAVIKTechnik(string subject, string htmlBody, string[] attachments)
        {
            string address = ConfigurationManager.AppSettings[TECHNIK_ADDRESS_SETTING];
            if (string.IsNullOrWhiteSpace(address))
            {
                address = DEFAULT_TECHNIK_ADDRESS;
            }

            // A fixed file name, so each call overwrites the previous mail file.
            string emlFile = Path.Combine(Path.GetTempPath(), "VELVAVIK_Setup_EMail.eml");
            // ASCII is enough because the body, the attachments and any non-ASCII header text are
            // base64-encoded. Other characters, such as in the address, would be written as '?'.
            File.WriteAllText(emlFile, CreateUnsentMessage(address, subject, htmlBody, attachments), Encoding.ASCII);
            Process.Start(emlFile);
        }

        private static string CreateUnsentMessage(string to, string subject, string htmlBody, string[] attachments)
        {
            // The underscore is not in the base64 alphabet, so the boundary can never occur inside
            // an encoded part.
            string boundary = "VELVAVIK_" + Guid.NewGuid().ToString("N");
            var sb = new StringBuilder();

            // Makes mail programs open the file as a draft to be sent, not as a received mail.
            sb.Append("X-Unsent: 1\r\n");
            sb.Append("To: ").Append(to).Append("\r\n");
            sb.Append("Subject: ").Append(EncodeHeaderText(subject)).Append("\r\n");
            sb.Append("MIME-Version: 1.0\r\n");
            sb.Append("Content-Type: multipart/mixed; boundary=\"").Append(boundary).Append("\"\r\n\r\n");

            sb.Append("--").Append(boundary).Append("\r\n");
            sb.Append("Content-Type: text/html; charset=utf-8\r\n");
            sb.Append("Content-Transfer-Encoding: base64\r\n\r\n");
            // The body is UTF-8 in base64, independent of the ASCII encoding of the file.
            sb.Append(ToBase64Lines(Encoding.UTF8.GetBytes(htmlBody))).Append("\r\n");

            // The array must not be null; an empty one gives a mail with the body only.
            foreach (string attachment in attachments)
            {
                string fileName = EncodeHeaderText(Path.GetFileName(attachment));
                sb.Append("--").Append(boundary).Append("\r\n");
                sb.Append("Content-Type: application/octet-stream; name=\"").Append(fileName).Append("\"\r\n");
                sb.Append("Content-Transfer-Encoding: base64\r\n");
                sb.Append("Content-Disposition: attachment; filename=\"").Append(fileName).Append("\"\r\n\r\n");
                // Each attachment is read into memory whole; a missing file throws and no mail is
                // opened.
                sb.Append(ToBase64Lines(File.ReadAllBytes(attachment))).Append("\r\n");
            }

            // The boundary followed by "--" closes the multipart message.
            sb.Append("--").Append(boundary).Append("--\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Text mit Umlauten o. Ä. wird als MIME-Wort (UTF-8, Base64) kodiert.
        /// </summary>
        private static string EncodeHeaderText(string text)
        {
            // Quotes count as unsafe because the result also goes into quoted header parameters.
            // For example "Ü" is UTF-8 C3 9C, which gives =?utf-8?B?w5w=?=.
            if (text.All(c => c >= 0x20 && c < 0x7F && c != '"'))
            {
                return text;
            }

            return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "?=";
        }

        private static string ToBase64Lines(byte[] data)
        {
            // Breaks the text into lines of 76 characters, the MIME line limit.
            return Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks);
        }
    }
}
