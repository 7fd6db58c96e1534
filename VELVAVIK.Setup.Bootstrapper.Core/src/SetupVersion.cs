using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Versions-Nr. eines Bundles, Pakets oder Features. Zwei Instanzen gleichen Typs mit gleicher
    /// Versions-Nr. sind gleich, auch mit == verglichen.
    /// </summary>
    public class SetupVersion : IComparable<SetupVersion>
    {
        #region Properties

        /// <summary>
        /// Ruft die Versions-Nr. ab.
        /// </summary>
        public Version Version { get; protected set; }

        #endregion

        #region Construction

        protected SetupVersion()
        {
        }

        public SetupVersion(string versionStr)
        {
            Version = new Version(versionStr);
        }

        public SetupVersion(Version version)
        {
            Version = version;
        }

        public SetupVersion(int major, int minor, int patch, int hotfix)
        {
            Version = new Version(major, minor, patch, hotfix);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Vergleicht die Versions-Nr.; eine fehlende Version (null) ist kleiner als jede andere.
        /// </summary>
        public virtual int CompareTo(SetupVersion other)
        {
            return Version.CompareTo(other?.Version);
        }

        public override bool Equals(object obj)
        {
            SetupVersion other = obj as SetupVersion;
            return other != null && other.GetType() == GetType() && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            return Version.GetHashCode();
        }

        public override string ToString()
        {
            return Version.ToString();
        }

        public static bool operator ==(SetupVersion left, SetupVersion right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (ReferenceEquals(left, null))
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(SetupVersion left, SetupVersion right)
        {
            return !(left == right);
        }

        #endregion
    }
}
