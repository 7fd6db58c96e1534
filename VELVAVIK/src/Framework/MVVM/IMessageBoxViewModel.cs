using VELVAVIK.Framework.WPF;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// View model of a message box. The result can still be read after Dispose.
    /// </summary>
    public interface IMessageBoxViewModel
    {
        void SetEnvironment(string messageText, string caption, VELVAVIKSystemIcon icon, ButtonIdentifier[] buttons);

        ButtonIdentifier GetResult();
    }
}
