using System;
using System.Collections.Generic;

namespace VELVAVIK.Framework.Dictionary
{
    /// <summary>
    /// Weak reference to a key that keeps the target's hash code, so it is still found in its bucket
    /// after the target has been collected.
    /// </summary>
    public class WeakKeyReference<T> : WeakReference where T : class
    {
        public WeakKeyReference(T key, WeakKeyComparer<T> comparer)
            : base(key)
        {
            HashCode = comparer.GetHashCode(key);
        }

        public readonly int HashCode;

        public new T Target
        {
            get { return (T)base.Target; }
        }
    }

    /// <summary>
    /// Compares WeakKeyReferences by their targets. A reference whose target was collected equals only
    /// itself.
    /// </summary>
    public class WeakKeyComparer<T> : IEqualityComparer<object> where T : class
    {
        private readonly IEqualityComparer<T> _comparer = EqualityComparer<T>.Default;

        public int GetHashCode(object obj)
        {
            var weakKey = obj as WeakKeyReference<T>;
            if (weakKey != null)
                return weakKey.HashCode;
            return _comparer.GetHashCode((T)obj);
        }

        public new bool Equals(object x, object y)
        {
            bool xIsDead, yIsDead;
            T first = GetTarget(x, out xIsDead);
            T second = GetTarget(y, out yIsDead);

            if (xIsDead)
                return yIsDead ? x == y : false;

            if (yIsDead)
                return false;

            return _comparer.Equals(first, second);
        }

        private static T GetTarget(object obj, out bool isDead)
        {
            var weakKey = obj as WeakKeyReference<T>;
            T target;
            if (weakKey != null)
            {
                target = weakKey.Target;
                isDead = !weakKey.IsAlive;
            }
            else
            {
                target = (T)obj;
                isDead = false;
            }
            return target;
        }
    }
}
