using VELVAVIK.Framework.WPF;

namespace VELVAVIK.Framework.MVVM
{
    /// <summary>
    /// ViewModel einer MessageBox. Das Ergebnis bleibt auch nach Dispose lesbar.
    /// </summary>
    public interface IMessageBoxViewModel
    {
        void SetEnvironment(string messageText, string caption, VELVAVIKSystemIcon icon, ButtonIdentifier[] buttons);

        ButtonIdentifier GetResult();
    }
}
