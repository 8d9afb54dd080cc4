using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="ListItemDef"/> items of a value list.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ListItemDefCollection : RuleRepositoryDefCollection, IEnumerable<ListItemDef>
	{
		/// <summary>
		/// Public only for XmlSerializer; callers should pass the owning parent instead.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ListItemDefCollection() { }

		internal ListItemDefCollection(IParent parent) : base(parent) { }

		public new ListItemDef this[int index]
		{
			// The cast throws if the base collection holds a member that is not a ListItemDef; a
			// null entry comes back as null.
			get { return (ListItemDef)base[index]; }
			set { base[index] = value; }
		}

		public new ListItemDef this[string name]
		{
			get { return (ListItemDef)base[name]; }
			set { base[name] = value; }
		}

		public new ListItemDef this[Guid guid]
		{
			get { return (ListItemDef)base[guid]; }
			set { base[guid] = value; }
		}

		public ListItemDef Add(ListItemDef value)
		{
			return (ListItemDef)base.Add(value);
		}

		/// <summary>
		/// Gives generic callers ListItemDef elements without casting each one.
		/// </summary>
		IEnumerator<ListItemDef> IEnumerable<ListItemDef>.GetEnumerator()
		{
			return new GenericEnumerator<ListItemDef>(this);
		}
	}
}
