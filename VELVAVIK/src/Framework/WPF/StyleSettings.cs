/*
 * Defines inheritable attached properties that carry a read mode state and related flags down the
 * element tree. ReadMode is coerced from two other properties: a false HasEditPermission forces it
 * to true, and ReadModeBehaviour UnboundEnabledToReadMode forces it to false. The change callbacks
 * of those two properties run the coercion again. BindEnabledToReadMode also binds this class's
 * own IsEnabled to ReadMode on the same element through BooleanInverterConverter.
 * ForwardBindingsToContentControl copies four of these values from one element to another that
 * does not inherit them.
 */
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Grid;
using VELVAVIK.Framework.WPF.Converter;

namespace VELVAVIK.Framework.WPF
{
    public class StyleSettings
    {
        #region ReadMode

        /// <summary>
        /// Inherits, so a child takes its parent's value as its base value. Coercion then runs on
        /// each element against that element's own HasEditPermission and ReadModeBehaviour, which
        /// inherit too. ReadMode has no changed callback of its own.
        /// </summary>
        public static readonly DependencyProperty ReadModeProperty = DependencyProperty
            .RegisterAttached("ReadMode", typeof(bool), typeof(StyleSettings),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits,
                propertyChangedCallback: null,
                coerceValueCallback: HandleReadModeCoerceValueCallback));
        
        /// <summary>
        /// The behaviour check comes first, so UnboundEnabledToReadMode wins even without edit
        /// permission. Examples: permission false with Default gives true; permission false with
        /// UnboundEnabledToReadMode gives false; permission true returns the base value unchanged.
        /// </summary>
        static object HandleReadModeCoerceValueCallback(DependencyObject dependencyObject, object baseValue)
        {
            //If ReadModeBehaviour is set to unbound, ReadMode must be false

            if ((ReadModeBehaviour)dependencyObject.GetValue(ReadModeBehaviourProperty) == ReadModeBehaviour.UnboundEnabledToReadMode)
            {
                return false;
            }

            return (bool)dependencyObject.GetValue(HasEditPermissionProperty) ? baseValue : true;
        }

        /// <summary>
        /// Returns if a framework element is in read mode.
        /// Elements will receive readmode automatically from their parent element. 
        /// Only orphan elements will not receive readmode.
        /// </summary>
        /// <param name="obj">
        /// FrameworkElement where ReadMode should be retrieved.
        /// </param>
        /// <returns>
        /// Returns a value indicating whether the framework element is in read mode.
        /// </returns>
        public static bool GetReadMode(FrameworkElement obj)
        {
            return (bool)obj.GetValue(ReadModeProperty);
        }

        /// <summary>
        /// Sets ReadMode attached property. Set this property only on controls which are orphans in the sense that no other element
        /// in the control tree will influence this property. In these cases we need to control ReadMode property at this element.
        /// In all another cases ReadMode will inherited from the upper level element.
        /// </summary>
        /// <param name="obj">
        /// The object on which the attached property should be set.
        /// </param>
        /// <param name="value">
        /// The set read mode value.
        /// </param>
        public static void SetReadMode(FrameworkElement obj, bool value)
        {
            obj.SetValue(ReadModeProperty, value);
        }

        #endregion ReadMode
        #region HasEditPermission

        /// <summary>
        /// Defaults to true, so elements count as editable unless an ancestor or the element itself
        /// sets false.
        /// </summary>
        public static readonly DependencyProperty HasEditPermissionProperty = DependencyProperty
            .RegisterAttached("HasEditPermission", typeof(bool), typeof(StyleSettings),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits, HasEditPermissionChanged));

        public static bool GetHasEditPermission(FrameworkElement obj)
        {
            return (bool)obj.GetValue(HasEditPermissionProperty);
        }

        public static void SetHasEditPermission(FrameworkElement obj, bool value)
        {
            obj.SetValue(HasEditPermissionProperty, value);
        }

        private static void HasEditPermissionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Coercion runs only when asked. Without this call, a permission change would leave
            // ReadMode at its old coerced value until something else changed it.
            d.CoerceValue(ReadModeProperty);
        }

        #endregion HasEditPermission
        #region ReadModeBehaviour

        /// <summary>
        /// Defaults to Default, which neither forces ReadMode to false nor binds IsEnabled. It
        /// inherits, so setting it on a container affects every descendant that does not set its
        /// own value.
        /// </summary>
        public static readonly DependencyProperty ReadModeBehaviourProperty = DependencyProperty
            .RegisterAttached("ReadModeBehaviour", typeof(ReadModeBehaviour), typeof(StyleSettings),
            new FrameworkPropertyMetadata(ReadModeBehaviour.Default, FrameworkPropertyMetadataOptions.Inherits, ReadModeBehaviourChanged));

        public static ReadModeBehaviour GetReadModeBehaviour(FrameworkElement obj)
        {
            return (ReadModeBehaviour)obj.GetValue(ReadModeBehaviourProperty);
        }

        public static void SetReadModeBehaviour(FrameworkElement obj, ReadModeBehaviour value)
        {
            obj.SetValue(ReadModeBehaviourProperty, value);
        }

        private static void ReadModeBehaviourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The coercion runs before the binding is created, so the binding starts from a
            // ReadMode that already reflects the new behaviour.
            d.CoerceValue(ReadModeProperty);

            if ((ReadModeBehaviour)e.NewValue == ReadModeBehaviour.BindEnabledToReadMode)
            {
                // Within this class, IsEnabledProperty is the attached StyleSettings.IsEnabled,
                // not UIElement.IsEnabled. The binding reads the attached ReadMode of the same
                // element d.
                BindingOperations.SetBinding(d, IsEnabledProperty, new Binding()
                {
                    Path = new PropertyPath("(0)", ReadModeProperty),
                    Source = d,
                    Converter = new BooleanInverterConverter()
                });
            }
            else
            {
                // For any behaviour other than BindEnabledToReadMode, the binding is removed.
                // IsEnabled then falls back to its inherited or default value.
                BindingOperations.ClearBinding(d, IsEnabledProperty);
            }
        }
        #endregion ReadModeBehaviour Property

        #region CanFocusOnReadMode

        /// <summary>
        /// Defaults to true and inherits. This class only stores and forwards it.
        /// </summary>
        public static readonly DependencyProperty CanFocusOnReadModeProperty = DependencyProperty
            .RegisterAttached("CanFocusOnReadMode", typeof(bool), typeof(StyleSettings),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetCanFocusOnReadMode(FrameworkElement obj)
        {
            return (bool)obj.GetValue(CanFocusOnReadModeProperty);
        }

        public static void SetCanFocusOnReadMode(FrameworkElement obj, bool value)
        {
            obj.SetValue(CanFocusOnReadModeProperty, value);
        }

        #endregion CanFocusOnReadMode

        #region IsEnabled

        /// <summary>
        /// A separate attached flag from the framework's IsEnabled. It defaults to true and
        /// inherits down the tree.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty
            .RegisterAttached("IsEnabled", typeof(bool), typeof(StyleSettings),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIsEnabled(FrameworkElement obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(FrameworkElement obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        #endregion IsEnabled
        #region IconButtonIsFocused

        /// <summary>
        /// Defaults to true and inherits. Nothing in this class reads or changes it.
        /// </summary>
        public static readonly DependencyProperty IconButtonIsFocusedProperty = DependencyProperty
            .RegisterAttached("IconButtonIsFocused", typeof(bool), typeof(StyleSettings),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIconButtonIsFocused(FrameworkElement obj)
        {
            return (bool)obj.GetValue(IconButtonIsFocusedProperty);
        }

        public static void SetIconButtonIsFocused(FrameworkElement obj, bool value)
        {
            obj.SetValue(IconButtonIsFocusedProperty, value);
        }

        #endregion IconButtonIsFocused
        #region IconButtonIsMouseOver

        /// <summary>
        /// Defaults to true and inherits. Like IconButtonIsFocused, it is only stored here.
        /// </summary>
        public static readonly DependencyProperty IconButtonIsMouseOverProperty = DependencyProperty
            .RegisterAttached("IconButtonIsMouseOver", typeof(bool), typeof(StyleSettings),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIconButtonIsMouseOver(FrameworkElement obj)
        {
            return (bool)obj.GetValue(IconButtonIsMouseOverProperty);
        }

        public static void SetIconButtonIsMouseOver(FrameworkElement obj, bool value)
        {
            obj.SetValue(IconButtonIsMouseOverProperty, value);
        }

        #endregion IconButtonIsMouseOver

        #region GridViewPassiveSelectionModeProperty DefaultIsFalse

        /// <summary>
        /// Unlike the properties above, this one does not inherit. It has to be set on each
        /// DataViewBase, and it defaults to false.
        /// </summary>
        public static readonly DependencyProperty GridViewPassiveSelectionModeProperty = DependencyProperty
            .RegisterAttached("GridViewPassiveSelectionMode",
            typeof(bool), typeof(StyleSettings), new FrameworkPropertyMetadata(false));

        public static bool GetGridViewPassiveSelectionMode(DataViewBase obj)
        {
            return (bool)obj.GetValue(GridViewPassiveSelectionModeProperty);
        }

        public static void SetGridViewPassiveSelectionMode(DataViewBase obj, bool value)
        {
            obj.SetValue(GridViewPassiveSelectionModeProperty, value);
        }

        #endregion GridViewPassiveSelectionModeProperty DefaultIsFalse

        #region GridViewPassiveSelectionModeShowBackgroundColor

        /// <summary>
        /// Also not inherited and defaults to false. It is stored on a DataViewBase next to
        /// GridViewPassiveSelectionMode.
        /// </summary>
        public static readonly DependencyProperty GridViewPassiveSelectionModeShowBackgroundColorProperty = DependencyProperty
            .RegisterAttached("GridViewPassiveSelectionModeShowBackgroundColor",
            typeof(bool), typeof(StyleSettings), new FrameworkPropertyMetadata(false));

        public static bool GetGridViewPassiveSelectionModeShowBackgroundColor(DataViewBase obj)
        {
            return (bool)obj.GetValue(GridViewPassiveSelectionModeShowBackgroundColorProperty);
        }

        public static void SetGridViewPassiveSelectionModeShowBackgroundColor(DataViewBase obj, bool value)
        {
            obj.SetValue(GridViewPassiveSelectionModeShowBackgroundColorProperty, value);
        }

        #endregion GridViewPassiveSelectionModeShowBackgroundColor

        /// <summary>
        /// Binds four of the child's properties to the same properties on the parent. These
        /// properties are not registered as two-way, so each binding runs one way, from parent to
        /// child. The bound value becomes the child's base value, overriding inheritance, and the
        /// child's own coercion still applies. ReadModeBehaviour and the icon button flags are not
        /// forwarded, so the child keeps its own values for those.
        /// </summary>
        public static void ForwardBindingsToContentControl(FrameworkElement parentControl, FrameworkElement childControl)
        {
            //Readmode
            childControl.SetBinding(StyleSettings.ReadModeProperty, new Binding()
            {
                Path = new PropertyPath("(0)", StyleSettings.ReadModeProperty),
                Source = parentControl
            });

            //IsEnabled
            childControl.SetBinding(StyleSettings.IsEnabledProperty, new Binding()
            {
                Path = new PropertyPath("(0)", StyleSettings.IsEnabledProperty),
                Source = parentControl
            });

            //HasEditPermission
            childControl.SetBinding(StyleSettings.HasEditPermissionProperty, new Binding()
            {
                Path = new PropertyPath("(0)", StyleSettings.HasEditPermissionProperty),
                Source = parentControl
            });

            //CanFocusOnReadMode
            childControl.SetBinding(StyleSettings.CanFocusOnReadModeProperty, new Binding()
            {
                Path = new PropertyPath("(0)", StyleSettings.CanFocusOnReadModeProperty),
                Source = parentControl
            });
        }
    }
}
