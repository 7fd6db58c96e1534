using System;

namespace VELVAVIK.Setup.Bootstrapper.Core.Modules
{
    /// <summary>
    /// Only an id and a requested state, and serializable.
    /// </summary>
    [Serializable]
    public class SimplePackage : SimpleInstallableItem
    {
        public SimplePackage(string id, VELVAVIKInstallState requestedState)
            : base(id, requestedState)
        {
        }
    }
}
