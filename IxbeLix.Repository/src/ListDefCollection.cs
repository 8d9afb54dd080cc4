using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Indexed collection of list definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ListDefCollection : RuleRepositoryDefCollection, IEnumerable<ListDef>
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor; it is hidden from editors so
		/// code uses the parent-taking one.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ListDefCollection() { }

		internal ListDefCollection(IParent parent) : base(parent) { }

		public new ListDef this[int index]
		{
			// Stored elements are cast to ListDef; one of another type added through the base
			// collection makes this throw.
			get { return (ListDef)base[index]; }
			set { base[index] = value; }
		}

		public new ListDef this[string name]
		{
			get { return (ListDef)base[name]; }
			set { base[name] = value; }
		}

		public new ListDef this[Guid guid]
		{
			get { return (ListDef)base[guid]; }
			set { base[guid] = value; }
		}

		public ListDef Add(ListDef value)
		{
			return (ListDef)base.Add(value);
		}

		/// <summary>
		/// Explicit, so typed enumeration serves generic callers while the base enumeration stays
		/// unchanged.
		/// </summary>
		IEnumerator<ListDef> IEnumerable<ListDef>.GetEnumerator()
		{
			return new GenericEnumerator<ListDef>(this);
		}
	}
}
