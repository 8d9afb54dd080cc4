using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// A standard .NET collection that, in addition to supporting enumeration and item retrieval by index, allows look up
	/// based on item names.
	/// </summary>
	/// <typeparam name="TElement">The type of collection represented in this instance.</typeparam>
	public sealed class Collection<TElement> : IEnumerable<TElement>, ICollection
	{
		/// <summary>
		/// Copies the collection to an array.
		/// </summary>
		/// <param name="array">The array that the collection is copied into.</param>
		/// <param name="index">The position in the array where copying begins.</param>
		void ICollection.CopyTo(Array array, int index)
		{
			// The items are enumerated again on each call; the target array must hold Count items
			// starting at index, or Array.Copy throws.
			TElement[] collectionArray = _items.ToArray();
			Array.Copy(collectionArray, 0, array, index, collectionArray.Length);
		}

		/// <summary>
		/// Gets a value indicating whether this collection is synchronized and therefore safe to use in a multithreaded environment.
		/// </summary>
		/// <returns>
		/// True if this collection is synchronized and therefore safe to use in a multithreaded environment; otherwise, false.
		/// </returns>
		bool ICollection.IsSynchronized
		{
			// Always false; the wrapped sequence may be lazy and gets enumerated again on each
			// use.
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to this collection.
		/// </summary>
		/// <returns>
		/// An object that can be used to synchronize access to this collection. Since this instance is immutable, it just returns itself.
		/// </returns>
		object ICollection.SyncRoot
		{
			get { return this; }
		}

		/// <summary>
		/// Initializes a new instance of the type.
		/// </summary>
		/// <param name="items">The wrapped collection.</param>
		internal Collection(IEnumerable<TElement> items)
		{
			// The sequence is stored as given, not copied, so Count, the indexer and enumeration
			// each run it again.
			_items = items;
		}

		/// <summary>
		/// Initializes a new instance of the type.
		/// </summary>
		/// <param name="items">The wrapped collection.</param>
		/// <param name="getByName">A function that allows retrieval of an item in the collection based on its name.</param>
		internal Collection(IEnumerable<TElement> items, Func<string, TElement> getByName)
		{
			_items = items;
			_getByName = getByName;
		}

		/// <summary>
		/// <para>Gets an enumerator that iterates through the collection.</para>
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// <para>Gets an enumerator that iterates through the collection.</para>
		/// </summary>
		public IEnumerator<TElement> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count
		{
			// Count enumerates the whole sequence each time it is read.
			get { return _items.Count(); }
		}

		/// <summary>
		/// The item in the collection at the specified index.
		/// </summary>
		/// <param name="index">The index to retrieve.</param>
		public TElement this[int index]
		{
			get
			{
				// A null item is treated the same as an index out of range, so a null stored at a
				// valid index also throws.
				TElement item = _items.ElementAtOrDefault(index);
				if (item == null)
					throw IntegrationExceptionFactory.SDKUnableToFindElementAtIndexInCollection(index.ToString());

				return item;
			}
		}

		/// <summary>
		/// Gets the item based on the specified name. If no item with a matching name exists in the collection, then null is returned.
		/// </summary>
		/// <param name="name">The name of the item to retrieve.</param>
		/// <returns>An object representing the item in the collection with the matching name, or null if no match exists.</returns>
		/// <exception cref="IntegrationException">A problem occurred while retrieving the item by name.</exception>
		public TElement this[string name]
		{
			get
			{
				if (_getByName == null)
					throw IntegrationExceptionFactory.SDKStringIndexerNotSupportedForThisCollection();

				// IntegrationException passes through unchanged; any other failure of the lookup
				// is reported as a missing item and returns the default value.
				try
				{
					return _getByName(name);
				}
				catch(IntegrationException)
				{
					throw;
				}
				catch
				{
					return default(TElement);
				}
			}
		}

		private readonly IEnumerable<TElement> _items;
		private readonly Func<string, TElement> _getByName;
	}
}
