/*
 * Re-raises a DevExpress BaseEdit's EditValueChanging and EditValueChanged events as bubbling
 * routed events, so elements higher in the tree can handle them. Setting the attached IsEnabled
 * property to true adds a behavior instance to the editor's Interaction behaviors, and false
 * removes it. Attaching subscribes to the editor's events and detaching unsubscribes, and
 * listeners register on the routed events through the static Add and Remove methods.
 */
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using DevExpress.Xpf.Editors;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class BaseEditValueChangedBehavior : Behavior<BaseEdit>
    {
        /// <summary>
        /// Attached switch that defaults to false; its change callback adds or removes a behavior
        /// instance, so setting it on an editor in XAML is enough to start the routed events.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(BaseEditValueChangedBehavior), new UIPropertyMetadata(false, OnIsEnabledChanged));
        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent("EditValueChanged", RoutingStrategy.Bubble, typeof(VELVAVIKEditValueChangedEventHandler), typeof(BaseEditValueChangedBehavior));
        public static readonly RoutedEvent EditValueChangingEvent = EventManager.RegisterRoutedEvent("EditValueChanging", RoutingStrategy.Bubble, typeof(VELVAVIKEditValueChangingEventHandler), typeof(BaseEditValueChangedBehavior));

        /// <summary>
        /// Kept from OnAttached so OnDetaching unsubscribes from the same editor it subscribed to.
        /// </summary>
        private BaseEdit _baseEdit;

        public BaseEditValueChangedBehavior()
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this._baseEdit = this.AssociatedObject;
            this._baseEdit.EditValueChanged += this.HandleEditValueChanged;
            this._baseEdit.EditValueChanging += this.HandleEditValueChanging;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this._baseEdit.EditValueChanged -= this.HandleEditValueChanged;
            this._baseEdit.EditValueChanging -= this.HandleEditValueChanging;
        }

        private void HandleEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // The routed arguments carry the old and new values and are raised on the editor
            // itself, so the event bubbles from there upward.
            _baseEdit.RaiseEvent(new VELVAVIKEditValueChangedEventArgs(e.OldValue, e.NewValue, EditValueChangedEvent));
        }

        private void HandleEditValueChanging(object sender, EditValueChangingEventArgs e)
        {
            _baseEdit.RaiseEvent(new VELVAVIKEditValueChangingEventArgs(e.OldValue, e.NewValue, EditValueChangingEvent));
        }

        public static bool GetIsEnabled(BaseEdit obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(BaseEdit obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Skips adding when an instance is already in the collection, so the editor never
                // gets a second one raising every event twice.
                if (!Interaction.GetBehaviors((BaseEdit)sender).OfType<BaseEditValueChangedBehavior>().Any())
                {
                    Interaction.GetBehaviors((BaseEdit)sender).Add(new BaseEditValueChangedBehavior());
                }
            }
            else
            {
                // Only the first instance found is removed.
                var behavior = Interaction.GetBehaviors((BaseEdit)sender).OfType<BaseEditValueChangedBehavior>().FirstOrDefault();

                if (behavior != null)
                {
                    Interaction.GetBehaviors((BaseEdit)sender).Remove(behavior);
                }
            }
        }

        /// <summary>
        /// Handlers are typed as RoutedEventHandler, while the arguments they receive are the
        /// VELVAVIK change or changing event args built in the handlers above.
        /// </summary>
        public static void AddEditValueChangedHandler(BaseEdit edit, RoutedEventHandler handler)
        {
            edit.AddHandler(EditValueChangedEvent, handler);
        }

        public static void RemoveEditValueChangedHandler(BaseEdit edit, RoutedEventHandler handler)
        {
            edit.RemoveHandler(EditValueChangedEvent, handler);
        }

        public static void AddEditValueChangingHandler(BaseEdit edit, RoutedEventHandler handler)
        {
            edit.AddHandler(EditValueChangingEvent, handler);
        }

        public static void RemoveEditValueChangingHandler(BaseEdit edit, RoutedEventHandler handler)
        {
            edit.RemoveHandler(EditValueChangingEvent, handler);
        }
    }
}
