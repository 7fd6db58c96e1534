using System;
using System.Windows;

namespace VELVAVIK.Framework.WPF
{
    /// <summary>
    /// <see cref="EventArgs"/> that stores a flag
    /// whether or not the validation was triggered by tab.
    /// </summary>
    public class PreLostFocusValidationEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Creates new instance of type <see cref="PreLostFocusValidationEventArgs"/>.
        /// </summary>
        /// <param name="triggeredByTab">Whether or not the validation was triggered by tab.</param>
        public PreLostFocusValidationEventArgs(bool triggeredByTab)
        {
            // No routed event is set by this constructor, so RoutedEvent must be assigned before
            // the event is raised.
            TriggeredByTab = triggeredByTab;
        }

        /// <summary>
        /// Creates new instance of type <see cref="PreLostFocusValidationEventArgs"/>.
        /// </summary>
        /// <param name="routedEvent">The event to which these arguments refer, which is set to the <see cref="RoutedEventArgs.RoutedEvent"/> property.</param>
        /// <param name="triggeredByTab">Whether or not the validation was triggered by tab.</param>
        public PreLostFocusValidationEventArgs(RoutedEvent routedEvent, bool triggeredByTab) : base(routedEvent)
        {
            TriggeredByTab = triggeredByTab;
        }

        /// <summary>
        /// Creates new instance of type <see cref="PreLostFocusValidationEventArgs"/>.
        /// </summary>
        /// <param name="routedEvent">The event to which these arguments refer, which is set to the <see cref="RoutedEventArgs.RoutedEvent"/> property.</param>
        /// <param name="source">The object that raises the event, which is set to the <see cref="RoutedEventArgs.Source"/> property.</param>
        /// <param name="triggeredByTab">Whether or not the validation was triggered by tab.</param>
        public PreLostFocusValidationEventArgs(RoutedEvent routedEvent, object source, bool triggeredByTab) : base(routedEvent, source)
        {
            // Cancel starts out false, so the lost focus goes ahead unless a handler sets it.
            TriggeredByTab = triggeredByTab;
        }

        /// <summary>
        /// Whether or not the validation was triggered by tab.
        /// </summary>
        public bool TriggeredByTab { get; private set; }
        
        /// <summary>
        /// Set to true to cancel the lost focus.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Collection of events used for validation.
    /// </summary>
    public static class ValidationEvents
    {
        /// <summary>
        /// Routed event for <see cref="UIElement"/> validation before losing focus.
        /// </summary>
        public static readonly RoutedEvent PreLostFocusValidationEvent =
            EventManager.RegisterRoutedEvent("PreLostFocusValidation", 
                RoutingStrategy.Bubble, typeof(PreLostFocusValidationHandler), typeof(ValidationEvents));
        
        /// <summary>
        /// Attaches <see cref="PreLostFocusValidationHandler"/>
        /// to a control that implements <see cref="DependencyObject"/>
        /// </summary>
        /// <param name="element"></param>
        /// <param name="handler"></param>
        public static void AddPreLostFocusValidationHandler(DependencyObject element, PreLostFocusValidationHandler handler)
        {
            ((UIElement)element).AddHandler(PreLostFocusValidationEvent, handler);
        }

        /// <summary>
        /// Detaches <see cref="PreLostFocusValidationHandler"/>
        /// from a control that implements <see cref="DependencyObject"/>
        /// </summary>
        /// <param name="element"></param>
        /// <param name="handler"></param>
        public static void RemovePreLostFocusValidationHandler(DependencyObject element, PreLostFocusValidationHandler handler)
        {
            ((UIElement)element).RemoveHandler(PreLostFocusValidationEvent, handler);
        }
    }
}
