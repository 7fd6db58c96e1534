namespace VELVAVIK.Core.WPF.SharedUI.Controls
{
    using System.Windows;

    /// <summary>
    /// Die Vorlage des <see cref="VELVAVIKWindow"/>.
    /// </summary>
    public partial class VELVAVIKWindowResources : ResourceDictionary
    {
        public VELVAVIKWindowResources()
        {
            this.InitializeComponent();
        }
    }
}
