namespace VELVAVIK.Core.WPF.SharedUI.Controls
{
    using System.Collections.Generic;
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
        #region Felder

        /// <summary>
        /// Die Fenster-Dialoge, die gerade vor diesem Fenster angezeigt werden.
        /// </summary>
        private readonly List<Window> _windowDialogs = new List<Window>();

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

        public void AddWindowDialog(Window popupDialog)
        {
            _windowDialogs.Add(popupDialog);
        }

        public void RemoveWindowDialog(Window popupDialog)
        {
            _windowDialogs.Remove(popupDialog);
        }

        #endregion
    }
}
