/*
 * A serializable set of Guid values on Set<Guid>, compared by value with == and hashed by
 * Guid.GetHashCode. Both constructors and InitializeComparer supply the same shared comparer. Both
 * Clone overloads build a new GuidSet and add every element; they differ only in whether the
 * capacity is the current count or the one given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Utilities
{
    [Serializable]
    public sealed class GuidSet: Set<Guid>
    {
        #region Classes
        [Serializable]
        private sealed class Comparer: IEqualityComparer<Guid>
        {
            public static readonly Comparer        Default = new Comparer();
            public bool   Equals(Guid x, Guid y)
            {
                return x == y;
            }
            public int    GetHashCode(Guid obj)
            {
                return obj.GetHashCode();
            }
        }
        #endregion

        #region Constructors, Destructors, Initializers
        public GuidSet() : base(Comparer.Default)
        {
        }

        public GuidSet(int capacity) : base(capacity, Comparer.Default)
        {
        }
        #endregion

        #region Set<Guid> overrides
        public override object Clone()
        {
            GuidSet clone = new GuidSet(this.InternalDictionary.Count);

            foreach (Guid rhs in this)
                clone.Add(rhs);

            return clone;
        }

        /// <summary>
        /// Lets the base ask for a copy with another capacity; the elements copied are the same as
        /// in Clone().
        /// </summary>
        protected override Set<Guid> Clone(int capacity)
        {
            GuidSet clone = new GuidSet(capacity);

            foreach (Guid rhs in this)
                clone.Add(rhs);

            return clone;
        }

        protected override IEqualityComparer<Guid> InitializeComparer()
        {
            return Comparer.Default;
        }
        #endregion
    }
}
