/*
 * Code-behind for a resource dictionary whose handlers copy editor text to the clipboard. A left
 * mouse press on a TextEdit copies its whole text. The Copy command raised from a context menu
 * copies the selection of the TextBox or TextEdit the menu was opened on, or the whole text when
 * nothing is selected.
 */
using DevExpress.Xpf.Editors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VELVAVIK.Core.WPF.SharedUI.Styles {
    public partial class TextEditStyles : ResourceDictionary {
        public TextEditStyles() : base() {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the entire Text, ignoring any selection.
        /// </summary>
        private void TextEdit_MouseLeftButtonDown(object sender, MouseEventArgs e) {
            SaveTextToClipboard((sender as TextEdit).Text);
        }

        private void TextEdit_Copy(object sender, ExecutedRoutedEventArgs e) {
            string textToCopy = null;
            // The menu's PlacementTarget is the control it was opened on; targets that are neither
            // TextBox nor TextEdit leave the clipboard untouched.
            if((sender as ContextMenu).PlacementTarget is TextBox) {
                if(((sender as ContextMenu).PlacementTarget as TextBox).SelectedText.Equals(string.Empty)) {
                    textToCopy = ((sender as ContextMenu).PlacementTarget as TextBox).Text;
                }
                else {
                    // After a selection is copied, Select(0, 0) clears it, so the next Copy with
                    // nothing selected takes the whole text.
                    textToCopy = ((sender as ContextMenu).PlacementTarget as TextBox).SelectedText;
                    ((sender as ContextMenu).PlacementTarget as TextBox).Select(0, 0);
                }
            }
            else if((sender as ContextMenu).PlacementTarget is TextEdit) {
                if(((sender as ContextMenu).PlacementTarget as TextEdit).SelectedText.Equals(string.Empty)) {
                    textToCopy = ((sender as ContextMenu).PlacementTarget as TextEdit).Text;
                }
                else {
                    textToCopy = ((sender as ContextMenu).PlacementTarget as TextEdit).SelectedText;
                    ((sender as ContextMenu).PlacementTarget as TextEdit).Select(0, 0);
                }
            }
            else {
                return;
            }
            if(textToCopy != null) {
                SaveTextToClipboard(textToCopy);
            }
        }

        void SaveTextToClipboard(string text) {
            Clipboard.SetDataObject(text);
        }
    }
}
