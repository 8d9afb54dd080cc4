/*
 * A set of reference-type items whose equality is decided by each item's own Equals and
 * GetHashCode, built on Set<T>. Both constructors and InitializeComparer hand the base the same
 * shared comparer. Cloning builds a new set sized to the current count and adds every item to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace IxbeLix.Repository.Utilities
{
    public class GenericSet<T>: Set<T> where T: class
    {
        private class Comparer: IEqualityComparer<T>
        {
            public static readonly Comparer Default = new Comparer();
            /// <summary>
            /// Calls Equals on x, so x must not be null.
            /// </summary>
            public bool   Equals(T x, T y)
            {
                return x.Equals(y);
            }
            public int    GetHashCode(T obj)
            {
                return obj.GetHashCode();
            }
        }

        public GenericSet() : base(Comparer.Default)
        {
        }

        public GenericSet(int capacity) : base(capacity, Comparer.Default)
        {
        }

        public override object Clone()
        {
            return this.Clone(this.Count);
        }

        protected override Set<T> Clone(int capacity)
        {
            // Creates empty set
            GenericSet<T>   newSet = new GenericSet<T>(capacity);

            // Clone items
            foreach (T item in this)
                newSet.Add(item);

            return newSet;
        }

        protected override IEqualityComparer<T> InitializeComparer()
        {
            return Comparer.Default;
        }
    }
}
