using System;
using System.Windows;
using System.Windows.Controls;
using VELVAVIK.Framework.Result;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// Attached properties that show an info, warning or error adorner with a message on a control,
    /// and set IsValid to match.
    /// </summary>
    public static class VELVAVIKValidationStore
    {
        /// <summary>
        /// Control template for error state of control.
        /// </summary>
        public static readonly DependencyProperty ErrorTemplateProperty = DependencyProperty.RegisterAttached(
            "ErrorTemplate",
            typeof(ControlTemplate),
            typeof(VELVAVIKValidationStore),
            new FrameworkPropertyMetadata(default(PropertyChangedCallback)));

        /// <summary>
        /// Gets control template for error state of control.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static ControlTemplate GetErrorTemplate(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return element.GetValue(ErrorTemplateProperty) as ControlTemplate;
        }

        /// <summary>
        /// Sets controls template for error state.
        /// </summary>
        public static void SetErrorTemplate(DependencyObject element, ControlTemplate value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Writes only when the local value differs, which avoids needless property-change
            // notifications.
            if (!Equals(element.ReadLocalValue(ErrorTemplateProperty), value))
            {
                element.SetValue(ErrorTemplateProperty, value);
            }
        }

        /// <summary>
        /// Control template for warning state of control.
        /// </summary>
        public static readonly DependencyProperty WarningTemplateProperty = DependencyProperty.RegisterAttached(
            "WarningTemplate",
            typeof (ControlTemplate),
            typeof (VELVAVIKValidationStore),
            new FrameworkPropertyMetadata(default(PropertyChangedCallback)));

        /// <summary>
        /// Gets control template for warning state of control.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static ControlTemplate GetWarningTemplate(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return element.GetValue(WarningTemplateProperty) as ControlTemplate;
        }

        /// <summary>
        /// Sets controls template for warning state.
        /// </summary>
        public static void SetWarningTemplate(DependencyObject element, ControlTemplate value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            if (!Equals(element.ReadLocalValue(WarningTemplateProperty), value))
            {
                element.SetValue(WarningTemplateProperty, value);
            }
        }

        /// <summary>
        /// Control template for info state of control.
        /// </summary>
        public static readonly DependencyProperty InfoTemplateProperty = DependencyProperty.RegisterAttached(
            "InfoTemplate",
            typeof (ControlTemplate),
            typeof (VELVAVIKValidationStore),
            new FrameworkPropertyMetadata(default(PropertyChangedCallback)));

        /// <summary>
        /// Gets control template for info state of control.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static ControlTemplate GetInfoTemplate(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return element.GetValue(InfoTemplateProperty) as ControlTemplate;
        }

        /// <summary>
        /// Sets controls template for info state.
        /// </summary>
        public static void SetInfoTemplate(DependencyObject element, ControlTemplate value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            if (!Equals(element.ReadLocalValue(InfoTemplateProperty), value))
            {
                element.SetValue(InfoTemplateProperty, value);
            }
        }

        /// <summary>
        /// Identifies the value of the attached DependencyProperty for the validation adorner.
        /// </summary>
        public static readonly DependencyProperty ValidationAdornerProperty = DependencyProperty.RegisterAttached(
            "ValidationAdorner",
            typeof(TemplatedAdorner),
            typeof(VELVAVIKValidationStore),
            new FrameworkPropertyMetadata());

        /// <summary>
        /// Gets the templated adorner that will display for information, warning or error messages. This is a dependency property.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static TemplatedAdorner GetValidationAdorner(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return element.GetValue(ValidationAdornerProperty) as TemplatedAdorner;
        }

        /// <summary>
        /// Sets the templated adorner that will display for information, warning or error messages.
        /// </summary>
        public static void SetValidationAdorner(DependencyObject element, TemplatedAdorner value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            if (!Equals(element.ReadLocalValue(ValidationAdornerProperty), value))
            {
                element.SetValue(ValidationAdornerProperty, value);
            }
        }

        /// <summary>
        /// Identifies the value of the attached DependencyProperty for the validation result type of the control
        /// </summary>
		public static readonly DependencyProperty ResultTypeProperty = DependencyProperty.RegisterAttached(
            "ResultType",
            typeof(ResultType),
            typeof(VELVAVIKValidationStore),
            new FrameworkPropertyMetadata(OnResultTypeChanged));

        /// <summary>
        /// Gets the result type of a validation.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static ResultType GetResultType(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (ResultType)element.GetValue(ResultTypeProperty);
        }

        /// <summary>
        /// Sets the result type of a validation. 
        /// </summary>
        public static void SetResultType(DependencyObject element, ResultType value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(ResultTypeProperty, value);
        }

        /// <summary>
        /// Does nothing for objects that are not FrameworkElements, so IsValid is then left
        /// unchanged as well.
        /// </summary>
        private static void OnResultTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as FrameworkElement;
            if (control != null)
            {
                var resultType = (ResultType)e.NewValue;

                // Ok and Undefined both count as valid: the adorner is hidden and IsValid becomes
                // true.
                if (resultType == ResultType.Ok || resultType == ResultType.Undefined)
                {
                    TemplatedAdornerHelper.HideAdorner(
                        control,
                        () => GetValidationAdorner(control),
                        (adorner) => SetValidationAdorner(control, adorner));
                }
                else
                {
                    // A result type outside Info, Warning and Error leaves the template null while
                    // the adorner is still shown.
                    ControlTemplate controlTemplate = null;

                    if (resultType == ResultType.Info)
                    {
                        controlTemplate = GetInfoTemplate(obj);
                    }
                    else if (resultType == ResultType.Warning)
                    {
                        controlTemplate = GetWarningTemplate(obj);
                    }
                    else if (resultType == ResultType.Error)
                    {
                        controlTemplate = GetErrorTemplate(obj);
                    }

                    // The template is read through a delegate, so the helper receives the value
                    // current when it runs.
                    TemplatedAdornerHelper.ShowAdorner(
                        control,
                        () => controlTemplate,
                        () => GetValidationAdorner(control),
                        (adorner) => SetValidationAdorner(control, adorner));
                }

                // Set after the adorner changes, so IsValid follows ResultType; the message
                // property does not affect it.
                SetIsValid(obj, (resultType == ResultType.Ok || resultType == ResultType.Undefined));
            }
        }

        /// <summary>
        /// Gets a value indicating whether a control is valid.
        /// </summary>
        public static bool GetIsValid(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsValidProperty);
        }

        /// <summary>
        /// Sets a value indicating whether a control is valid.
        /// </summary>
        public static void SetIsValid(DependencyObject obj, bool value)
        {
            obj.SetValue(IsValidProperty, value);
        }

        /// <summary>
        /// Register property for set or get.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.RegisterAttached(
            "IsValid",
            typeof(bool),
            typeof(VELVAVIKValidationStore),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the value of the attached DependencyProperty for the validation error message that will be shown on adorner.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.RegisterAttached(
			"Message",
			typeof(string), 
			typeof(VELVAVIKValidationStore),
			new FrameworkPropertyMetadata());

        /// <summary>
        /// Gets the validation message of control.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(DependencyObject))]
        public static string GetMessage(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return element.GetValue(MessageProperty) as string;
        }

        /// <summary>
        /// Sets the validation message of control.
        /// </summary>
        public static void SetMessage(DependencyObject element, string value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(MessageProperty, value);
        }
    }
}
