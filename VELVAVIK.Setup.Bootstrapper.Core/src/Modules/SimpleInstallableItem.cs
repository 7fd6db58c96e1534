using System;

namespace VELVAVIK.Setup.Bootstrapper.Core.Modules
{
    /// <summary>
    /// Schlanke Abbildung eines installierbaren Elements: nur Id und angeforderter Zustand, z. B. um
    /// eine Auswahl zu speichern oder zu übertragen.
    /// </summary>
    [Serializable]
    public abstract class SimpleInstallableItem
    {
        public string Id { get; private set; }

        public VELVAVIKInstallState RequestedState { get; set; }

        protected SimpleInstallableItem(string id, VELVAVIKInstallState requestedState)
        {
            Id = id;
            RequestedState = requestedState;
        }
    }
}
