// Stand-in for System.Windows.Interactivity (Blend SDK, not served): Behavior, Behavior<T>,
// BehaviorCollection, Interaction.GetBehaviors and TriggerAction<T>. Behaviors attach to the
// element their collection belongs to and detach when removed.
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
	public abstract class Behavior : Animatable
	{
		private readonly Type _associatedType;
		private DependencyObject _associatedObject;

		internal Behavior(Type associatedType)
		{
			_associatedType = associatedType;
		}

		protected DependencyObject AssociatedObject
		{
			get { return _associatedObject; }
		}

		protected virtual void OnAttached()
		{
		}

		protected virtual void OnDetaching()
		{
		}

		protected override Freezable CreateInstanceCore()
		{
			return (Freezable)Activator.CreateInstance(GetType());
		}

		public void Attach(DependencyObject dependencyObject)
		{
			if (dependencyObject == _associatedObject)
				return;
			if (_associatedObject != null)
				throw new InvalidOperationException("A behavior can be attached to one object only.");
			if (!_associatedType.IsInstanceOfType(dependencyObject))
				throw new InvalidOperationException(GetType().Name + " cannot be attached to " + dependencyObject.GetType().Name + ".");
			_associatedObject = dependencyObject;
			OnAttached();
		}

		public void Detach()
		{
			if (_associatedObject == null)
				return;
			OnDetaching();
			_associatedObject = null;
		}
	}

	public abstract class Behavior<T> : Behavior where T : DependencyObject
	{
		protected Behavior()
			: base(typeof(T))
		{
		}

		protected new T AssociatedObject
		{
			get { return (T)base.AssociatedObject; }
		}
	}

	/// <summary>
	/// Unlike the Blend SDK's BehaviorCollection, which is a freezable collection attached to its
	/// owner later, this is a plain Collection bound to its owner when created, and each item
	/// attaches as it is inserted.
	/// </summary>
	public sealed class BehaviorCollection : Collection<Behavior>
	{
		private readonly DependencyObject _owner;

		internal BehaviorCollection(DependencyObject owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, Behavior item)
		{
			base.InsertItem(index, item);
			item.Attach(_owner);
		}

		protected override void SetItem(int index, Behavior item)
		{
			this[index].Detach();
			base.SetItem(index, item);
			item.Attach(_owner);
		}

		protected override void RemoveItem(int index)
		{
			this[index].Detach();
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			foreach (var behavior in this)
				behavior.Detach();
			base.ClearItems();
		}
	}

	public static class Interaction
	{
		private static readonly DependencyProperty BehaviorsProperty =
			DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

		public static BehaviorCollection GetBehaviors(DependencyObject obj)
		{
			var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
			if (behaviors == null)
			{
				behaviors = new BehaviorCollection(obj);
				obj.SetValue(BehaviorsProperty, behaviors);
			}
			return behaviors;
		}
	}

	/// <summary>
	/// In the Blend SDK, TriggerAction&lt;T&gt; derives from TriggerAction and gets an associated
	/// object and IsEnabled; this stub has neither, and nothing here calls Invoke.
	/// </summary>
	public abstract class TriggerAction<T> : Animatable where T : DependencyObject
	{
		protected abstract void Invoke(object parameter);

		protected override Freezable CreateInstanceCore()
		{
			return (Freezable)Activator.CreateInstance(GetType());
		}
	}
}
