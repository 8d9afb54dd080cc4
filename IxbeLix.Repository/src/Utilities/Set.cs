using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using IxbeLix.Annotations;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Utilities
{
    /// <summary>
    /// Collection type class that contains unique values.
    /// </summary>
    /// <typeparam name="T">The type of objects contained in the set.</typeparam>
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DataContract]
    public abstract class Set<T> : IEnumerable<T>, ICollection<T>, ICloneable
    {
        /// <summary>
        /// Cached result of FirstElement; reset to default whenever items are removed so it never
        /// names a missing item.
        /// </summary>
        T _firstItem;

        /// <summary>
        /// Only keys matter; every value is the one shared placeholder instance.
        /// </summary>
        protected IDictionary<T, PlaceholderReference> InternalDictionary;

        /// <summary>
        /// Initializes a new instance of the Set class that is empty.
        /// </summary>
        protected Set(IEqualityComparer<T> comparer)
            : this(4, comparer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Set class that is empty and has the specified initial capacity.
        /// </summary>
        /// <param name="capacity">The initial number of elements that the Set can contain.</param>
        protected Set(int capacity, IEqualityComparer<T> comparer)
        {
            Initialize(capacity, comparer);
        }

        private void Initialize(int capacity, IEqualityComparer<T> comparer)
        {
            _firstItem = default(T);
            InternalDictionary = new Dictionary<T, PlaceholderReference>(capacity, comparer);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return InternalDictionary.Keys.GetEnumerator();
        }
        
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.
        /// </returns>
        /// <filterpriority>1</filterpriority>
        /// <exception cref="InvalidOperationException">The collection was modified after the enumerator was instantiated.</exception>
        public IEnumerator GetEnumerator()
        {
            return InternalDictionary.Keys.GetEnumerator();
        }


        /// <summary>Adds an item to the Set object.</summary>
        /// <param name="item">The object to add to the Set object.</param>
        public void Add(T item)
        {
            // Null items are silently ignored; adding an existing item leaves the set unchanged.
            if (item != null)
                InternalDictionary[item] = PlaceholderObject;
        }

        /// <summary>
        /// Removes all items from the Set object.
        /// </summary>
        public void Clear()
        {
            InternalDictionary.Clear();
            _firstItem = default(T);
        }
        
        /// <summary>
        /// Determines whether the Set object contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the Set object.</param>
        /// <returns></returns>
        public bool Contains(T item)
        {
            return InternalDictionary.ContainsKey(item);
        }

        /// <summary>
        /// Copies the Set object elements to an existing one-dimensional Array object, starting at the specified array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array object that is the destination of the elements copied from the Set object. The Array object must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            InternalDictionary.Keys.CopyTo(array, arrayIndex);
        }


        /// <summary>
        /// Removes the specified item from the Set object.
        /// </summary>
        /// <param name="item">The object to remove from the Set object.</param>
        /// <returns></returns>
        public bool Remove(T item)
        {
            // The cache is cleared only when something is removed, since the removed item may be
            // the cached first element.
            var found = InternalDictionary.ContainsKey(item);
            if (found)
            {
                InternalDictionary.Remove(item);
                _firstItem = default(T);
            }

            return found;
        }
        
        /// <summary>
        /// Gets the number of elements contained in the Set object.
        /// </summary>
        public int Count { get { return InternalDictionary.Count; } }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Determines whether Set object is equal to another Set object of the same type.
        /// </summary>
        /// <param name="set">The other Set object to compare with.</param>
        /// <returns>True if the contents of the two Set objects are the same; otherwise false.</returns>
        public bool IsEqualTo(Set<T> set)
        {
            bool returnValue = true;
            // Equal counts plus every item of the other set being here means both sets hold the
            // same items.
            if (set.InternalDictionary.Count != this.InternalDictionary.Count)
                returnValue = false;
            else
            {
                foreach (T item in set)
                {
                    if (!this.InternalDictionary.ContainsKey(item))
                    {
                        returnValue = false;
                        break;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Determines whether the current Set object contains all of the elements of the specified Set object.
        /// </summary>
        /// <param name="set">Set Object </param>
        /// <returns>True if all of the elements of the specified Set object are in the Set object passed.</returns>
        public bool ContainsAll([NotNull] Set<T> set)
        {
            foreach (T item in set)
            {
                if (!this.InternalDictionary.ContainsKey(item))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the first element in the Set object.
        /// </summary>
        /// <remarks>Useful when only one item resides in the Set object.</remarks>
        public T FirstElement
        {
            get
            {
                // For value types default is never null, so this check does not detect an empty
                // cache for them.
                if (this._firstItem == null)
                {
                    foreach (T item in this)
                    {
                        this._firstItem = item;
                        break;
                    }
                }
                return this._firstItem;
            }
            [EditorBrowsable(EditorBrowsableState.Never)]
            set
            {
                // Setting a value not in the set is ignored.
                if (this.InternalDictionary.ContainsKey(value))
                    this._firstItem = value;
            }
        }

        /// <summary>
        /// Copies the elements of the Set object into a new array.
        /// </summary>
        /// <returns>The elements of the Set object into a new array.</returns>
        public T[] ToArray()
        {
            T[] array = new T[this.InternalDictionary.Count];
            this.InternalDictionary.Keys.CopyTo(array, 0);
            return array;
        }

        public abstract object Clone();

        protected abstract Set<T> Clone(int capacity);
        protected abstract IEqualityComparer<T> InitializeComparer();

        /// <summary>
        /// Returns a new Set object that is a union of the two Set objects.
        /// </summary>
        /// <param name="set">The other Set object forming the union.</param>
        /// <returns>Set object that is the union of the two Set objects.</returns>
        public Set<T> Union(Set<T> set)
        {
            // The clone is sized for both sets so the union is filled without regrowing; a null
            // argument gives a plain copy.
            Set<T> returnset = Clone((InternalDictionary.Count) + (set == null ? 0 : set.InternalDictionary.Count));
            returnset.UnionWith(set);
            return returnset;
        }

        /// <summary>
        /// Adds all of the elements of the specified set object to the current one.
        /// </summary>
        /// <param name="set">Set object from where elements are added to the current Set object</param>
        public void UnionWith(Set<T> set)
        {
            if (set != null)
            {
                foreach (T item in set)
                {
                    this.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns a new Set object that is an intersection of two set objects.
        /// </summary>
        /// <param name="set">The other Set object forming the intersection.</param>
        /// <returns></returns>
        public Set<T> Intersect(Set<T> set)
        {
            Set<T> returnset = (Set<T>)this.Clone();
            returnset.IntersectWith(set);

            return returnset;
        }

        /// <summary>
        /// Removes all objects from the Set object that do not exist in the specified Set object.
        /// </summary>
        /// <param name="set">Set object from where Intersect elements are searched</param>
        public void IntersectWith(Set<T> set)
        {
            // Cleared first because the cached first element may be removed below.
            _firstItem = default(T);

            if (set != null)
            {
                // Removals are gathered first since the dictionary cannot change while its keys
                // are enumerated.
                var removable = new List<T>();
                foreach (T item in this)
                {
                    if (!set.InternalDictionary.ContainsKey(item))
                        removable.Add(item);
                }

                foreach (T item in removable)
                {
                    this.InternalDictionary.Remove(item);
                }
            }
            else
            {
                // Intersecting with null empties the set.
                this.InternalDictionary.Clear();
            }
        }

        #region SERIALIZATION
        // Do not serialize dictionary, as it is too heavy
        [NonSerialized]
        [DataMember]
        T[] Items;

        [OnSerializing]
        void OnSerializing(StreamingContext c)
        {
            // Only the item array is written; it is filled just before and released just after
            // serializing.
            Items = ToArray();
        }
        [OnSerialized]
        void OnSerialized(StreamingContext c)
        {
            Items = null;
        }
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            if (Items != null)
            {
                // The dictionary is rebuilt with the comparer from the subclass, since the
                // comparer itself is not stored.
                Initialize(Items.Length, InitializeComparer());
                for (int i = 0; i < Items.Length; i++)
                {
                    // Add throws on duplicates, so a stream holding the same item twice under the
                    // comparer fails to load.
                    InternalDictionary.Add(Items[i], PlaceholderObject);
                }
                Items = null;
            }
        }
        #endregion

        private static readonly PlaceholderReference PlaceholderObject = PlaceholderReference.Instance;

        [Serializable]
        protected class PlaceholderReference
        {
            private PlaceholderReference() { }
            public static readonly PlaceholderReference Instance = new PlaceholderReference();
        }
    }
}
