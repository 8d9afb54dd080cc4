/*
 * Caches arrays of members of type T under a key made of binding flags and a member filter, so a
 * lookup with the same flags and filter returns the array stored earlier. Callers first try
 * GetMembers or the indexer, which return null on a miss, and then store the computed array with
 * Add.
 */
namespace IxbeLix.Runtime.Scripting.Reflection
{
    using IxbeLix.Common.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    internal class MemberInfoCache<T>
    {
        private readonly Dictionary<MemberInfoCacheKey, T[]> _cachedItems = new Dictionary<MemberInfoCacheKey, T[]>();

        public T[] this[BindingFlags bindingFlags, Predicate<T, BindingFlags> memberFilter]
        {
            get
            {
                return this.GetMembers(bindingFlags, memberFilter);
            }
        }

        public T[] GetMembers(BindingFlags bindingFlags, Predicate<T, BindingFlags> memberFilter)
        {
            var key = new MemberInfoCacheKey(bindingFlags, memberFilter);
            // Compares each stored key with Equals in turn; the first match returns its array, and
            // a miss returns null rather than an empty array.
            foreach (var caikey in _cachedItems.Keys)
            {
                if (caikey.Equals(key))
                {
                    return _cachedItems[caikey];
                }
            }

            return null;
        }

        public void Add(BindingFlags bindingFlags, Predicate<T, BindingFlags> memberFilter, T[] memberList)
        {
            var key = new MemberInfoCacheKey(bindingFlags, memberFilter);

            // Dictionary.Add throws ArgumentException when an equal key is already stored, so Add
            // should follow a GetMembers miss for the same flags and filter.
            _cachedItems.Add(key, memberList);
        }

        internal sealed class MemberInfoCacheKey
        {
            public readonly BindingFlags Flags;
            public readonly Predicate<T, BindingFlags> Predicate;
            public MemberInfoCacheKey(BindingFlags flags, Predicate<T, BindingFlags> predicate)
            {
                this.Flags = flags;
                this.Predicate = predicate;
            }

            public override int GetHashCode()
            {
                // A null filter contributes 0, so the hash is then just the hash of the flags.
                return this.Flags.GetHashCode() ^ (this.Predicate == null ? 0 : this.Predicate.GetHashCode());
            }

            public override bool Equals(object obj)
            {
                if (!(obj is MemberInfoCacheKey))
                {
                    return false;
                }

                // Keys match only when the flags are identical and == on the two filter values is
                // true.
                return ((MemberInfoCacheKey)obj).Flags == this.Flags &&
                       ((MemberInfoCacheKey)obj).Predicate == this.Predicate;
            }
        }
    }
}
