/*
 * Holds a rule application's UDF libraries, casting the base collection's index, name and guid
 * lookups to UdfLibraryDef and raising LibraryAdded or LibraryRemoved once each insert or removal
 * has completed. The handlers sit in non-serialized fields, so a serialized copy comes back with
 * no subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.UDFs
{
	/// <summary>
	/// The UDF libraries of a rule application.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class UdfLibraryDefCollection : RuleRepositoryDefCollection, IEnumerable<UdfLibraryDef>
	{
		/// <summary>
		/// XmlSerializer requires a public parameterless constructor; this one is hidden from
		/// editor completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UdfLibraryDefCollection() { }

		internal UdfLibraryDefCollection(IParent parent) : base(parent) { }

		public new UdfLibraryDef this[int index]
		{
			get { return (UdfLibraryDef)base[index]; }
			set { base[index] = value; }
		}

		public new UdfLibraryDef this[string name]
		{
			get { return (UdfLibraryDef)base[name]; }
			set { base[name] = value; }
		}

		public new UdfLibraryDef this[Guid guid]
		{
			get { return (UdfLibraryDef)base[guid]; }
			set { base[guid] = value; }
		}

		public UdfLibraryDef Add(UdfLibraryDef value)
		{
			return (UdfLibraryDef)base.Add(value);
		}

		/// <summary>
		/// Returns the UDF library with the given name, or null when there is none.
		/// </summary>
		public UdfLibraryDef GetElement(string elementName)
		{
			// Linear scan with string ==, so the match is ordinal and case-sensitive; with
			// duplicate names the first library in collection order wins, and a null name matches
			// a library whose Name is null.
			foreach (UdfLibraryDef current in this)
			{
				if (current.Name == elementName)
					return current;
			}
			return null;
		}

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _libraryAdded;
		/// <summary>
		/// Event raised after a UDF library has been added.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler LibraryAdded
		{
			add { _libraryAdded += value; }
			remove { _libraryAdded -= value; }
		}

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _libraryRemoved;
		/// <summary>
		/// Event raised after a UDF library has been removed.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler LibraryRemoved
		{
			add { _libraryRemoved += value; }
			remove { _libraryRemoved -= value; }
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			// The delegate is null when nothing subscribed; it fires after the base step, so
			// handlers already see the collection updated, and the cast throws for a non-library
			// value.
			if (_libraryAdded != null)
				_libraryAdded(this, new RuleRepositoryDefChangeEventArgs((UdfLibraryDef)value));
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if (_libraryRemoved != null)
				_libraryRemoved(this, new RuleRepositoryDefChangeEventArgs((UdfLibraryDef)value));
		}

		IEnumerator<UdfLibraryDef> IEnumerable<UdfLibraryDef>.GetEnumerator()
		{
			// Gives typed enumeration, as used by LINQ over the collection.
			return new GenericEnumerator<UdfLibraryDef>(this);
		}
	}
}
