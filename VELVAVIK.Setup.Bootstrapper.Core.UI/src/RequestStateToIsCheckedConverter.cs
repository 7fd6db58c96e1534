/*
 * Maps an install state to a three-state checkbox value and back for WPF bindings. Present shows
 * as checked, Absent as unchecked, and any other state as indeterminate. An indeterminate box
 * converts back to Default.
 */
using System;
using System.Windows.Data;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    public class RequestStateToIsCheckedConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if the bound value is not a VELVAVIKInstallState.
            var requestState = (VELVAVIKInstallState)value;
            switch (requestState)
            {
                case VELVAVIKInstallState.Present:
                    return true;
                case VELVAVIKInstallState.Absent:
                    return false;
                default:
                    // Every other state, Default included, becomes null, the indeterminate check
                    // state.
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value, the indeterminate state, leaves HasValue false and maps to Default.
            bool? isChecked = (bool?)value;
            if (isChecked.HasValue)
            {
                return isChecked.Value ? VELVAVIKInstallState.Present : VELVAVIKInstallState.Absent;
            }
            else
            {
                return VELVAVIKInstallState.Default;
            }
        }
        #endregion
    }
}
