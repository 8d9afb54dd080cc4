using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Base class for the collections of rule definitions. The collection stands as the parent of
	/// its items, and hands the items on to the definition that owns the collection.
	/// </summary>
	/// <remarks>
	/// Works like <see cref="CollectionBase"/> (InnerList and the On... hooks), but enumerates only
	/// through the interfaces, so that a typed collection that implements IEnumerable&lt;T&gt;
	/// enumerates as T in foreach.
	/// </remarks>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleRepositoryDefCollection : IList, IParent, INotifyCollectionChanged
	{
		#region Fields

		private readonly ArrayList _innerList = new ArrayList();

		/// <summary>
		/// The owner of the collection; items see it as their parent.
		/// </summary>
		internal IParent _itemParent;

		/// <summary>
		/// False for collections that only gather defs owned elsewhere; such a collection leaves
		/// the parent of its items alone.
		/// </summary>
		private readonly bool _setParentOfItems = true;

		[NonSerialized]
		private Dictionary<string, RuleRepositoryDefBase> _nameCache;

		[NonSerialized]
		private NotifyCollectionChangedEventHandler _collectionChanged;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Creates a collection without an owner.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleRepositoryDefCollection()
		{
		}

		/// <summary>
		/// Creates a collection owned by <paramref name="parent"/>.
		/// </summary>
		public RuleRepositoryDefCollection(IParent parent)
		{
			_itemParent = parent;
		}

		/// <summary>
		/// Creates a collection without an owner holding the given items.
		/// </summary>
		public RuleRepositoryDefCollection(ICollection initialItems)
			: this(initialItems, true)
		{
		}

		/// <summary>
		/// Creates a collection without an owner holding the given items.
		/// </summary>
		/// <param name="initialItems">The items to add.</param>
		/// <param name="setParentOfItems">False to leave the parent of the items as it is.</param>
		public RuleRepositoryDefCollection(ICollection initialItems, bool setParentOfItems)
		{
			_setParentOfItems = setParentOfItems;
			AddItems(initialItems);
		}

		/// <summary>
		/// Creates a collection without an owner holding the items of both collections.
		/// </summary>
		/// <param name="firstItems">The items to add first.</param>
		/// <param name="secondItems">The items to add after the first ones.</param>
		/// <param name="setParentOfItems">False to leave the parent of the items as it is.</param>
		public RuleRepositoryDefCollection(ICollection firstItems, ICollection secondItems, bool setParentOfItems)
		{
			_setParentOfItems = setParentOfItems;
			AddItems(firstItems);
			AddItems(secondItems);
		}

		private void AddItems(ICollection items)
		{
			if (items == null)
				return;

			foreach (RuleRepositoryDefBase item in items)
				Add(item);
		}

		#endregion Constructors

		#region Events

		/// <summary>
		/// Raised when items are added, removed or replaced.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add { _collectionChanged += value; }
			remove { _collectionChanged -= value; }
		}

		protected void OnCollectionChanged(NotifyCollectionChangedAction action)
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(action));
		}

		protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			_collectionChanged?.Invoke(this, e);
		}

		#endregion Events

		#region Properties

		/// <summary>
		/// Gets the definition that owns this collection.
		/// </summary>
		[XmlIgnore]
		public RuleRepositoryDefBase Parent
		{
			get { return _itemParent?.TheRuleRepositoryDefBase; }
		}

		RuleRepositoryDefBase IParent.TheRuleRepositoryDefBase
		{
			get { return Parent; }
		}

		/// <summary>
		/// Gets the list of the items, without the checks and notifications.
		/// </summary>
		protected ArrayList InnerList
		{
			get { return _innerList; }
		}

		/// <summary>
		/// Gets the collection as a list whose changes run the checks and notifications.
		/// </summary>
		protected IList List
		{
			get { return this; }
		}

		public int Count
		{
			get { return _innerList.Count; }
		}

		/// <summary>
		/// Gets or sets the definition at the given index.
		/// </summary>
		public RuleRepositoryDefBase this[int index]
		{
			get { return (RuleRepositoryDefBase)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Gets the definition with the given name, or null; setting replaces that definition
		/// or adds the value when no definition has the name.
		/// </summary>
		public RuleRepositoryDefBase this[string name]
		{
			get { return GetByName(name); }
			set
			{
				int index = IndexOf(GetByName(name));
				if (index < 0)
					Add(value);
				else
					this[index] = value;
			}
		}

		/// <summary>
		/// Gets the definition with the given name, or null; with <paramref name="useNameCache"/>
		/// false the items are searched without the name lookup.
		/// </summary>
		public RuleRepositoryDefBase this[string name, bool useNameCache]
		{
			get
			{
				if (useNameCache)
					return GetByName(name);

				foreach (RuleRepositoryDefBase def in InnerList)
				{
					if (def.Name == name)
						return def;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the definition with the given guid, or null; setting replaces that definition
		/// or adds the value when no definition has the guid.
		/// </summary>
		public RuleRepositoryDefBase this[Guid guid]
		{
			get
			{
				foreach (RuleRepositoryDefBase def in InnerList)
				{
					if (def.Guid == guid)
						return def;
				}
				return null;
			}
			set
			{
				int index = IndexOf(this[guid]);
				if (index < 0)
					Add(value);
				else
					this[index] = value;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Adds a definition to the collection.
		/// </summary>
		/// <returns>The added definition.</returns>
		public virtual RuleRepositoryDefBase Add(RuleRepositoryDefBase value)
		{
			List.Add(value);
			return value;
		}

		/// <summary>
		/// Adds the definitions of a collection, in order.
		/// </summary>
		public void AddRange(ICollection values)
		{
			foreach (RuleRepositoryDefBase value in values)
				Add(value);
		}

		/// <summary>
		/// Inserts a definition at the given index.
		/// </summary>
		/// <returns>The inserted definition.</returns>
		public virtual RuleRepositoryDefBase Insert(int index, RuleRepositoryDefBase newItem)
		{
			List.Insert(index, newItem);
			return newItem;
		}

		/// <summary>
		/// Removes a definition from the collection.
		/// </summary>
		public virtual void Remove(RuleRepositoryDefBase item)
		{
			List.Remove(item);
		}

		/// <summary>
		/// Returns the position of the definition, or of the one with its Guid (a def of another copy of the rule
		/// application, as the def comparison passes), or -1 when there is none.
		/// </summary>
		public int IndexOf(RuleRepositoryDefBase value)
		{
			int index = List.IndexOf(value);
			if (index >= 0 || value == null)
				return index;
			for (int i = 0; i < List.Count; i++)
			{
				if (((RuleRepositoryDefBase)List[i]).Guid == value.Guid)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns the position of the definition with the given name, or -1 when there is none.
		/// </summary>
		public int IndexOf(string name)
		{
			return IndexOf(GetByName(name));
		}

		public bool Contains(RuleRepositoryDefBase value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Tells whether a definition has the given name.
		/// </summary>
		public bool Contains(string name)
		{
			return GetByName(name) != null;
		}

		/// <summary>
		/// Tells whether a definition has the given guid.
		/// </summary>
		public bool Contains(Guid guid)
		{
			return this[guid] != null;
		}

		/// <summary>
		/// Builds the lookup of the definitions by name.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CreateNameCache()
		{
			var cache = new Dictionary<string, RuleRepositoryDefBase>(InnerList.Count);
			foreach (RuleRepositoryDefBase def in InnerList)
			{
				// the first of any duplicate names wins, as in a search from the start
				if (def.Name != null && !cache.ContainsKey(def.Name))
					cache.Add(def.Name, def);
			}
			_nameCache = cache;
		}

		private RuleRepositoryDefBase GetByName(string name)
		{
			if (_nameCache == null)
				CreateNameCache();

			RuleRepositoryDefBase def;
			// definitions can be renamed after the cache was built, so a hit is checked and a miss is searched again
			if (name != null && _nameCache.TryGetValue(name, out def) && def.Name == name && InnerList.Contains(def))
				return def;

			CreateNameCache();
			return name != null && _nameCache.TryGetValue(name, out def) ? def : null;
		}

		/// <summary>
		/// Replaces the collection held in <paramref name="reference"/> with <paramref name="value"/>,
		/// makes <paramref name="parent"/> the owner of the new collection, and tells whether the
		/// content changed.
		/// </summary>
		/// <param name="reference">The field holding the collection.</param>
		/// <param name="value">The new collection.</param>
		/// <param name="parent">The owner of the new collection.</param>
		/// <param name="allowNull">False when a null collection is not allowed.</param>
		/// <param name="compareItems">Compares two items at the same index; anything but 0 counts as a change.</param>
		/// <returns>True if the items of the two collections differ.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool UpdateReferenceReturnChangeFlag<TCollection, TItem>(ref TCollection reference, TCollection value, IParent parent, bool allowNull, Comparison<TItem> compareItems)
			where TCollection : RuleRepositoryDefCollection
			where TItem : RuleRepositoryDefBase
		{
			if (value == null && !allowNull)
				throw new ArgumentNullException(nameof(value));

			if (ReferenceEquals(reference, value))
				return false;

			bool changed = IsContentDifferent(reference, value, compareItems);

			reference = value;
			if (value != null)
				value._itemParent = parent;

			return changed;
		}

		private static bool IsContentDifferent<TItem>(RuleRepositoryDefCollection oldCollection, RuleRepositoryDefCollection newCollection, Comparison<TItem> compareItems)
			where TItem : RuleRepositoryDefBase
		{
			if (oldCollection == null || newCollection == null)
				return true;

			if (oldCollection.Count != newCollection.Count)
				return true;

			for (int i = 0; i < oldCollection.Count; i++)
			{
				var oldItem = (TItem)oldCollection[i];
				var newItem = (TItem)newCollection[i];
				if (oldItem.Guid != newItem.Guid || oldItem.Name != newItem.Name)
					return true;
				if (compareItems != null && compareItems(oldItem, newItem) != 0)
					return true;
			}

			return false;
		}

		private void TakeItem(object value)
		{
			if (_setParentOfItems)
				((RuleRepositoryDefBase)value).SetParent(this);
		}

		private void ReleaseItem(object value)
		{
			var def = (RuleRepositoryDefBase)value;
			if (_setParentOfItems && def.GetParent() == this)
			{
				def.GetRuleApp()?.RemoveItemFromLookup(def);
				foreach (RuleRepositoryDefBase child in def.GetChildDefsByType<RuleRepositoryDefBase>())
					def.GetRuleApp()?.RemoveItemFromLookup(child);
				def.SetParent(null);
			}
		}

		public void RemoveAt(int index)
		{
			if (index < 0 || index >= _innerList.Count)
				throw new ArgumentOutOfRangeException(nameof(index));

			object value = _innerList[index];
			OnValidate(value);
			OnRemove(index, value);
			_innerList.RemoveAt(index);
			OnRemoveComplete(index, value);
		}

		public void Clear()
		{
			OnClear();
			_innerList.Clear();
			OnClearComplete();
		}

		#endregion Methods

		#region Hooks

		protected virtual void OnValidate(object value)
		{
			if (!(value is RuleRepositoryDefBase))
				throw new ArgumentException("Only rule definitions can be added to this collection.", nameof(value));
		}

		protected virtual void OnInsert(int index, object value)
		{
		}

		protected virtual void OnInsertComplete(int index, object value)
		{
			_nameCache = null;
			TakeItem(value);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, index));
		}

		protected virtual void OnRemove(int index, object value)
		{
		}

		protected virtual void OnRemoveComplete(int index, object value)
		{
			_nameCache = null;
			ReleaseItem(value);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, value, index));
		}

		protected virtual void OnSet(int index, object oldValue, object newValue)
		{
		}

		protected virtual void OnSetComplete(int index, object oldValue, object newValue)
		{
			_nameCache = null;
			ReleaseItem(oldValue);
			TakeItem(newValue);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newValue, oldValue, index));
		}

		protected virtual void OnClear()
		{
			foreach (object value in _innerList)
				ReleaseItem(value);
		}

		protected virtual void OnClearComplete()
		{
			_nameCache = null;
			OnCollectionChanged(NotifyCollectionChangedAction.Reset);
		}

		#endregion Hooks

		#region IList Members

		object IList.this[int index]
		{
			get
			{
				if (index < 0 || index >= _innerList.Count)
					throw new ArgumentOutOfRangeException(nameof(index));
				return _innerList[index];
			}
			set
			{
				if (index < 0 || index >= _innerList.Count)
					throw new ArgumentOutOfRangeException(nameof(index));
				OnValidate(value);
				object oldValue = _innerList[index];
				OnSet(index, oldValue, value);
				_innerList[index] = value;
				try
				{
					OnSetComplete(index, oldValue, value);
				}
				catch
				{
					_innerList[index] = oldValue;
					throw;
				}
			}
		}

		int IList.Add(object value)
		{
			OnValidate(value);
			OnInsert(_innerList.Count, value);
			int index = _innerList.Add(value);
			try
			{
				OnInsertComplete(index, value);
			}
			catch
			{
				_innerList.RemoveAt(index);
				throw;
			}
			return index;
		}

		void IList.Insert(int index, object value)
		{
			if (index < 0 || index > _innerList.Count)
				throw new ArgumentOutOfRangeException(nameof(index));
			OnValidate(value);
			OnInsert(index, value);
			_innerList.Insert(index, value);
			try
			{
				OnInsertComplete(index, value);
			}
			catch
			{
				_innerList.RemoveAt(index);
				throw;
			}
		}

		void IList.Remove(object value)
		{
			OnValidate(value);
			int index = _innerList.IndexOf(value);
			if (index < 0)
				throw new ArgumentException("The item was not found in the collection.", nameof(value));
			OnRemove(index, value);
			_innerList.RemoveAt(index);
			OnRemoveComplete(index, value);
		}

		bool IList.Contains(object value)
		{
			return _innerList.Contains(value);
		}

		int IList.IndexOf(object value)
		{
			return _innerList.IndexOf(value);
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			_innerList.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return _innerList.SyncRoot; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _innerList.GetEnumerator();
		}

		#endregion IList Members
	}
}
