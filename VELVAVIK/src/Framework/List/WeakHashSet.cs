/*
 * Keeps a set of reference-type items without letting the set itself keep them reachable: each
 * item is wrapped in a WeakKeyReference built with the one shared comparer, and those wrappers are
 * what the inner HashSet stores. Every operation that takes items or sequences wraps them the same
 * way before handing them to the matching HashSet method. Count, CopyTo and enumeration skip
 * entries whose IsAlive is false or whose Target is null. Four of the comparison methods also
 * prune such dead entries from the inner set before comparing.
 */
using VELVAVIK.Framework.Dictionary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VELVAVIK.Framework.List
{
    public class WeakHashSet<T> : ISet<T> where T : class
    {
        private HashSet<WeakKeyReference<T>> _hashSet;
        /// <summary>
        /// The HashSet and every wrapper built here share this one comparer, including the
        /// throwaway wrappers made for lookups, so Contains and Remove can match a fresh wrapper
        /// against the stored one.
        /// </summary>
        private WeakKeyComparer<T> _comparer = new WeakKeyComparer<T>();

        public WeakHashSet()
        {
            _hashSet = new HashSet<WeakKeyReference<T>>(_comparer);
        }

        #region Implementation von ISet

        public bool Add(T item)
        {
            // Returns false when the comparer finds an equal wrapper already stored, so adding the
            // same item twice keeps one entry.
            return _hashSet.Add(new WeakKeyReference<T>(item, _comparer));
        }

        public void ExceptWith(IEnumerable<T> other)
        {
            // Select wraps lazily: the HashSet enumerates other once and wraps each element as it
            // goes.
            _hashSet.ExceptWith(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        public void IntersectWith(IEnumerable<T> other)
        {
            _hashSet.IntersectWith(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        public bool IsProperSubsetOf(IEnumerable<T> other)
        {
            // Dead entries are removed first so they cannot count as members that other lacks and
            // make the result false.
            _hashSet.RemoveWhere(e => !e.IsAlive);
            return _hashSet.IsProperSubsetOf(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        public bool IsProperSupersetOf(IEnumerable<T> other)
        {
            _hashSet.RemoveWhere(e => !e.IsAlive);
            return _hashSet.IsProperSupersetOf(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        public bool IsSubsetOf(IEnumerable<T> other)
        {
            _hashSet.RemoveWhere(e => !e.IsAlive);
            return _hashSet.IsSubsetOf(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        public bool IsSupersetOf(IEnumerable<T> other)
        {
            return _hashSet.IsSupersetOf(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        public bool Overlaps(IEnumerable<T> other)
        {
            return _hashSet.Overlaps(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        public bool SetEquals(IEnumerable<T> other)
        {
            _hashSet.RemoveWhere(e => !e.IsAlive);
            return _hashSet.SetEquals(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        public void SymmetricExceptWith(IEnumerable<T> other)
        {
            _hashSet.SymmetricExceptWith(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        public void UnionWith(IEnumerable<T> other)
        {
            _hashSet.UnionWith(other.Select(e => new WeakKeyReference<T>(e, _comparer)));
        }

        #endregion

        #region Implementation von ICollection

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public void Clear()
        {
            _hashSet.Clear();
        }

        public bool Contains(T item)
        {
            return _hashSet.Contains(new WeakKeyReference<T>(item, _comparer));
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            int index = arrayIndex;
            // Only alive entries take a slot, so dead entries leave no gaps in the array.
            foreach (WeakKeyReference<T> e in _hashSet)
            {
                if (e.IsAlive)
                {
                    // The size check happens per element, so earlier elements are already written
                    // when it throws. For example, with length 3, arrayIndex 1 and three alive
                    // entries, slots 1 and 2 are filled and the third throws.
                    if (array.Length <= index)
                    {
                        throw new ArgumentException("Das übergebene Array ist zu klein für die zu kopierende Elemente!");
                    }
                    array[index] = e.Target;
                    index++;
                }
            }
        }

        public int Count
        {
            // This walks every stored entry on each call, so the cost is linear in the stored
            // count, dead entries included.
            get { return _hashSet.Where(e => e.IsAlive).Count(); }
        }

        public bool IsReadOnly
        {
            // A HashSet reports false here, so the set is writable.
            get { return ((ICollection<WeakKeyReference<T>>)_hashSet).IsReadOnly; }
        }

        public bool Remove(T item)
        {
            return _hashSet.Remove(new WeakKeyReference<T>(item, _comparer));
        }

        #endregion


        #region Implementation von IEnumerable

        public IEnumerator<T> GetEnumerator()
        {
            // Enumeration runs over a list snapshot, so adding to or removing from the set during
            // a foreach does not invalidate the enumerator.
            return GetAliveObjectsList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Helpers

        private IList<T> GetAliveObjectsList()
        {
            IList<T> aliveReferences = new List<T>();
            foreach (WeakKeyReference<T> e in _hashSet)
            {
                // Target is read once into a local, so the null check and the Add see the same
                // reference.
                T target = e.Target;
                if (target != null)
                {
                    aliveReferences.Add(target);
                }
            }
            return aliveReferences;
        }

        #endregion
    }
}
