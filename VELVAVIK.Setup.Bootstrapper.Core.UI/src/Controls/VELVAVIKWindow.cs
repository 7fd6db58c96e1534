namespace VELVAVIK.Core.WPF.SharedUI.Controls
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using VELVAVIK.Framework.WPF.Controls;

    /// <summary>
    /// Fenster, das über seinem Inhalt ein schwarzes oder transparentes Overlay und Popup-Dialoge anzeigt
    /// und die geöffneten Fenster-Dialoge kennt. Die Darstellung steht in VELVAVIKWindowResources.xaml.
    /// </summary>
    public class VELVAVIKWindow : Window, IPopupOrWindowDialogContainer, IBlackDialogOverlayContainer
    {
        #region Dependency-Properties

        public static readonly DependencyProperty IsBlackOverlayVisibleProperty =
            DependencyProperty.Register("IsBlackOverlayVisible", typeof(bool), typeof(VELVAVIKWindow));

        public static readonly DependencyProperty IsDisabledOverlayVisibleProperty =
            DependencyProperty.Register("IsDisabledOverlayVisible", typeof(bool), typeof(VELVAVIKWindow));

        public static readonly DependencyProperty IsBlackDialogOverlayVisibleProperty =
            DependencyProperty.Register("IsBlackDialogOverlayVisible", typeof(bool), typeof(VELVAVIKWindow));

        #endregion
        #region Konstruktor

        public VELVAVIKWindow()
        {
            this.PopupDialogs = new ObservableCollection<PopupDialog>();
            // Set as a local value, so the Window style keeps its other setters and a derived class can still
            // set its own template.
            this.Template = (ControlTemplate)new VELVAVIKWindowResources()["VELVAVIKWindowTemplate"];
        }

        #endregion
        #region Eigenschaften

        /// <summary>
        /// Liefert oder setzt, ob das schwarze Overlay über dem Inhalt angezeigt wird.
        /// </summary>
        public bool IsBlackOverlayVisible
        {
            get { return (bool)GetValue(IsBlackOverlayVisibleProperty); }
            set { SetValue(IsBlackOverlayVisibleProperty, value); }
        }

        /// <summary>
        /// Liefert oder setzt, ob das transparente Overlay den Inhalt gegen Eingaben sperrt.
        /// </summary>
        public bool IsDisabledOverlayVisible
        {
            get { return (bool)GetValue(IsDisabledOverlayVisibleProperty); }
            set { SetValue(IsDisabledOverlayVisibleProperty, value); }
        }

        /// <summary>
        /// Liefert oder setzt, ob das schwarze Overlay hinter einem Dialog angezeigt wird.
        /// </summary>
        public bool IsBlackDialogOverlayVisible
        {
            get { return (bool)GetValue(IsBlackDialogOverlayVisibleProperty); }
            set { SetValue(IsBlackDialogOverlayVisibleProperty, value); }
        }

        /// <summary>
        /// Liefert die Popup-Dialoge, die über dem Inhalt angezeigt werden; der zuletzt hinzugefügte liegt oben.
        /// </summary>
        public ObservableCollection<PopupDialog> PopupDialogs { get; private set; }

        #endregion
        #region Methoden

        public void AddPopupDialog(PopupDialog popupDialog)
        {
            this.PopupDialogs.Add(popupDialog);
        }

        public void RemovePopupDialog(PopupDialog popupDialog)
        {
            this.PopupDialogs.Remove(popupDialog);
        }

        // A window dialog is a window of its own; this window keeps nothing for it.
        public void AddWindowDialog(Window popupDialog)
        {
        }

        public void RemoveWindowDialog(Window popupDialog)
        {
        }

        #endregion
    }
}
