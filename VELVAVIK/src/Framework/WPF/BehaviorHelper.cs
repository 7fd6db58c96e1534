/*
 * Adds behaviors to an element through an attached property, so one list set in a style or in
 * markup gives each element its own copies in its Interaction behavior collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace VELVAVIK.Framework.WPF
{
	public class AddBehaviorsCollection : Collection<Behavior>
	{
	}
	public static class BehaviorHelper
	{
		#region methods

		public static AddBehaviorsCollection GetAddBehaviors(DependencyObject obj)
		{
			return (AddBehaviorsCollection)obj.GetValue(AddBehaviorsProperty);
		}

		public static void SetAddBehaviors(DependencyObject obj, AddBehaviorsCollection value)
		{
			obj.SetValue(AddBehaviorsProperty, value);
		}
		#endregion methods

		#region events
		private static void OnAddBehaviorsPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var behNewValue = e.NewValue as AddBehaviorsCollection;
			// Clearing the property returns here and leaves the behaviors added earlier in place.
			if (behNewValue == null)
			{
				return;
			}

			BehaviorCollection behCollection = Interaction.GetBehaviors((DependencyObject)sender);

			foreach (var behavior in behNewValue)
			{
				//cloneable necessary because single behavior object can be assigned to only one DependencyObject
				if (behavior is ICloneable)
				{
					// Matched by exact runtime type: a type the element already has, or a second
					// entry of the same type, adds no clone.
					if(!behCollection.Any(curB => curB.GetType() == behavior.GetType()))
					{
						behCollection.Add((Behavior)((ICloneable)behavior).Clone());
					}
				}
				else
				{
					// A non-cloneable entry throws mid-loop, and clones of earlier entries stay
					// added.
					throw new NotSupportedException("Behavior does not implement ICloneable");
				}
			}
		}
		#endregion events

		#region behavior name property

		public static readonly DependencyProperty AddBehaviorsProperty =
			DependencyProperty.RegisterAttached("AddBehaviors", typeof (AddBehaviorsCollection), typeof (BehaviorHelper), new UIPropertyMetadata(OnAddBehaviorsPropertyChanged));
		#endregion
	}

}
