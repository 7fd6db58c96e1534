/*
 * A serializable MSIMessage for warnings, with two constructors that pass through to the base.
 */
using System;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    [Serializable]
    public class MSIWarning : MSIMessage
    {
        public MSIWarning() { }

        public MSIWarning(String message) : base(message) { }
    }
}
