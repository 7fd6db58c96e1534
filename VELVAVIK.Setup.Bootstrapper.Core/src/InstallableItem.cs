using System.Collections.Generic;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Installierbares Element eines Bundles (Paket oder Feature) mit aktuellem, angefordertem und
    /// geplantem Zustand.
    /// </summary>
    public abstract class InstallableItem
    {
        private VELVAVIKInstallState _requestState;

        #region Properties

        public string Id { get; private set; }

        public string DisplayName { get; private set; }

        public VELVAVIKInstallState CurrentState { get; private set; }

        public SetupVersion BundleVersion { get; private set; }

        public SetupVersion InstalledVersion { get; private set; }

        public bool IsAlwaysRequired { get; private set; }

        /// <summary>
        /// Angeforderter Zustand. Ein immer benötigtes Element kann nicht auf Absent gesetzt werden
        /// (siehe <see cref="ForceAbsent"/>).
        /// </summary>
        /// <exception cref="RequestStateCannotBeAbsentException">Absent für ein immer benötigtes Element.</exception>
        public VELVAVIKInstallState RequestState
        {
            get { return _requestState; }
            set
            {
                if (value == VELVAVIKInstallState.Absent && IsAlwaysRequired)
                {
                    throw new RequestStateCannotBeAbsentException($"'{DisplayName}' wird immer benötigt und kann nicht abgewählt werden.");
                }

                _requestState = value;
            }
        }

        /// <summary>
        /// Von der Planung ermittelte Aktion.
        /// </summary>
        public ExecutionAction ExecutionAction { get; set; }

        /// <summary>
        /// Voraussetzungen, die erfüllt sein müssen, damit das Element gewählt werden kann.
        /// </summary>
        public List<IInstallRequirement> InstallRequirements { get; } = new List<IInstallRequirement>();

        #endregion

        #region Construction

        protected InstallableItem(string id, string displayName, VELVAVIKInstallState currentState, SetupVersion bundleVersion, SetupVersion installedVersion, bool isAlwaysRequired)
        {
            Id = id;
            DisplayName = displayName;
            CurrentState = currentState;
            BundleVersion = bundleVersion;
            InstalledVersion = installedVersion;
            IsAlwaysRequired = isAlwaysRequired;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Setzt den angeforderten Zustand auf Absent, auch für ein immer benötigtes Element
        /// (Deinstallation).
        /// </summary>
        public void ForceAbsent()
        {
            _requestState = VELVAVIKInstallState.Absent;
        }

        #endregion
    }
}
