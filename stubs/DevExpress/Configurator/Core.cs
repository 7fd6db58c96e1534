// Stand-in for DevExpress.Xpf.Core (DevExpress WPF core, not served), the members the server
// configurator UI and the SQL setup use: ThemedWindow is a plain WPF Window; the theme
// name and the automation-events switch are only kept (no theme engine stands in); DXMessageBoxService
// shows a WPF MessageBox. VELVAVIK names the namespace only.
using System.Windows;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Core
{
	public class ThemedWindow : Window
	{
	}

	public static class ApplicationThemeHelper
	{
		public static string ApplicationThemeName { get; set; }
	}

	public static class ClearAutomationEventsHelper
	{
		public static bool IsEnabled { get; set; }
	}

	/// <summary>
	/// Shows an ownerless WPF MessageBox. The DevExpress.Mvvm message enums carry the numbers of
	/// their WPF counterparts, so button, icon and results convert by cast.
	/// </summary>
	public class DXMessageBoxService : IMessageBoxService
	{
		public MessageResult Show(string messageBoxText, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
		{
			return (MessageResult)MessageBox.Show(messageBoxText, caption, (MessageBoxButton)button, (MessageBoxImage)icon, (MessageBoxResult)defaultResult);
		}
	}
}
