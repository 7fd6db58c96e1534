/*
 * Only loads the styles defined in the accompanying XAML resource dictionary.
 */
using System.Windows;
using System.Windows.Controls;

namespace VELVAVIK.Styles {
    public partial class ControlFocusAndValidationStyles : ResourceDictionary {
        public ControlFocusAndValidationStyles() {
            InitializeComponent();
        }
    }
}
