using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="NameSortOrderDef"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class NameSortOrderDefCollection : RuleRepositoryDefCollection, IEnumerable<NameSortOrderDef>
	{
		/// <summary>
		/// Kept public for XmlSerializer, which needs a parameterless constructor; hidden from
		/// editor completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public NameSortOrderDefCollection() { }

		internal NameSortOrderDefCollection(IParent parent) : base(parent) { }

		public new NameSortOrderDef this[int index]
		{
			// Every indexer casts what the base returns, so members of another type added through
			// the base collection throw here.
			get { return (NameSortOrderDef)base[index]; }
			set { base[index] = value; }
		}

		public new NameSortOrderDef this[string name]
		{
			get { return (NameSortOrderDef)base[name]; }
			set { base[name] = value; }
		}

		public new NameSortOrderDef this[Guid guid]
		{
			get { return (NameSortOrderDef)base[guid]; }
			set { base[guid] = value; }
		}

		public NameSortOrderDef Add(NameSortOrderDef value)
		{
			return (NameSortOrderDef)base.Add(value);
		}

		/// <summary>
		/// Explicit implementation: typed enumeration only through IEnumerable of NameSortOrderDef.
		/// </summary>
		IEnumerator<NameSortOrderDef> IEnumerable<NameSortOrderDef>.GetEnumerator()
		{
			return new GenericEnumerator<NameSortOrderDef>(this);
		}
	}
}
