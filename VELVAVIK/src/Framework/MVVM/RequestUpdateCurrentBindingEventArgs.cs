/*
 * Event data holding one binding-update mode, which is fixed when the object is constructed.
 */
using System;

namespace VELVAVIK.Framework.MVVM
{
    public class RequestUpdateCurrentBindingEventArgs : EventArgs
    {
        public RequestUpdateCurrentBindingEventArgs (RequestUpdateCurrentBindingMode mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// The private setter is used only by the constructor here.
        /// </summary>
        public RequestUpdateCurrentBindingMode Mode { get; private set; }
    }
}
