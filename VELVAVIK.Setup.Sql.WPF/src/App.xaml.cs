/*
 * Creates the WPF application object, then applies German culture and the Office2016White theme
 * after component initialization.
 */
using DevExpress.Xpf.Core;
using VELVAVIK.Framework.WPF.Helper;

namespace VELVAVIK.Setup.Sql.WPF
{
    public partial class App : System.Windows.Application
    {
        public App()
        {
            InitializeComponent();
            UILanguageInitHelper.InitGermanCulture();
            ApplicationThemeHelper.ApplicationThemeName = "Office2016White";
        }
    }
}
