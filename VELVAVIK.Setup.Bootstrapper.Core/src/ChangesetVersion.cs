using System;
using System.Text.RegularExpressions;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    public class ChangesetVersion : SetupVersion
    {
        private const string CHANGESET_PREFIX = " cs";

        #region Properties

        /// <summary>
        /// Ruft die Changeset-Nr. ab bzw. legt diese fest.
        /// </summary>
        public int ChangesetNr { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// Initialisiert eine neue Instanz des <see cref="ChangesetVersion"/>-Typs.
        /// </summary>
        /// <param name="versionStr">Versions-Zeichenkette, bestehend aus Versions-Nr. und Changeset-Nr. (getrennt durch ein Leerzeichen und 'cs').</param>
        public ChangesetVersion(string versionStr)
        {
            if (string.IsNullOrWhiteSpace(versionStr))
            {
                throw new ArgumentNullException(nameof(versionStr));
            }

            // Text with " cs" must be a full changeset version. Otherwise an ArgumentException is
            // thrown instead of falling back to a plain version.
            if (versionStr.Contains(CHANGESET_PREFIX))
            {
                if (ParseChangesetVersion(versionStr, out Version version, out int changeSetNr))
                {
                    Version = version;
                    ChangesetNr = changeSetNr;
                    return;
                }

                throw new ArgumentException("Die Zeichenfolge '" + versionStr + "' konnte nicht in eine Versionsnummer mit Changeset-Nr. konvertiert werden.");
            }

            // Without a changeset, ChangesetNr stays 0. A malformed string throws here from the
            // Version constructor.
            Version = new Version(versionStr);
        }

        /// <summary>
        /// Initialisiert eine neue Instanz des <see cref="ChangesetVersion"/>-Typs. 
        /// </summary>
        /// <param name="major">Hauptversionswert der Versionsnr.</param>
        /// <param name="minor">Nebenversionswert der Versionsnr.</param>
        /// <param name="patch">Wert der Versionsnr. für den Patch-Stand.</param>
        /// <param name="hotfix">Wert der Versionsnr. für Hotfixe.</param>
        public ChangesetVersion(int major, int minor, int patch, int hotfix) 
            : base(major, minor, patch, hotfix)
        {
        }
        #endregion

        public override int CompareTo(SetupVersion other)
        {
            int retVal = base.CompareTo(other);
            if (retVal != 0) // unterschiedliche Versionnr.
            {
                return retVal;
            }

            return ChangesetNr.CompareTo((other as ChangesetVersion)?.ChangesetNr ?? 0);
        }

        public override int GetHashCode()
        {
            // Multiplying by 31 keeps versions that differ only in changeset apart in the hash.
            return base.GetHashCode() * 31 + ChangesetNr.GetHashCode();
        }

        public override string ToString()
        {
            string retVal = Version.ToString();
            // Changeset 0 is omitted, so a version parsed from "1.2 cs0" prints as "1.2".
            if (ChangesetNr != 0)
            {
                retVal += CHANGESET_PREFIX + ChangesetNr.ToString();
            }
            return retVal;
        }

        public string ToString(bool hideChangesetInfo)
        {
            if (hideChangesetInfo)
            {
                return Version.ToString();
            }
            return ToString();
        }

        /// <summary>
        /// Konvertiert eine Zeichenfolge, bestehend aus der Versions-Nr. und der Changeset-Nr. in gesonderte Werte.
        /// Die beiden Werte sind durch ein Leerzeichen und durch "cs" getrennt.
        /// </summary>
        /// <param name="versionStr">Versions-Zeichenkette, bestehend aus Versions-Nr. und Changeset-Nr. (getrennt durch ein Leerzeichen und 'cs').</param>
        /// <param name="version">Versions-Wert, der festgelegt wird.</param>
        /// <param name="changesetNr">Changeset-Nr., die festgelegt werden soll.</param>
        /// <returns>Status, ob die Konvertierung erfolgreich war.</returns>
        private bool ParseChangesetVersion(string versionStr, out Version version, out int changesetNr)
        {
            version = null;
            changesetNr = 0;

            if (string.IsNullOrWhiteSpace(versionStr))
            {
                throw new ArgumentNullException(nameof(versionStr));
            }

            // The character class also lets '+' through, so Version.TryParse below still validates
            // the number part.
            if (Regex.IsMatch(versionStr, @"^[\d+\.]+ cs\d+$"))
            {
                int splitIndex = versionStr.IndexOf(CHANGESET_PREFIX);
                string versionPart = versionStr.Substring(0, splitIndex);
                string changesetPart = versionStr.Substring(splitIndex + 3, versionStr.Length - (splitIndex + 3));

                if (Version.TryParse(versionPart, out version))
                {
                    // A changeset number beyond int range fails here, and the constructor then
                    // throws.
                    if (int.TryParse(changesetPart, out int nr))
                    {
                        changesetNr = nr;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
