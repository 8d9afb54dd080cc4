using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// A collection of <see cref="ValueListItemDef"/> items.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ValueListItemDefCollection : RuleRepositoryDefCollection, IEnumerable<ValueListItemDef>
	{
		/// <summary>
		/// XML serialization requires this public parameterless constructor. It is hidden from
		/// editor listings because the collection belongs to a parent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ValueListItemDefCollection() { }

		internal ValueListItemDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// Reads cast the stored item, so a non-ValueListItemDef entry throws InvalidCastException.
		/// </summary>
		public new ValueListItemDef this[int index]
		{
			get { return (ValueListItemDef)base[index]; }
			set { base[index] = value; }
		}

		public new ValueListItemDef this[string name]
		{
			get { return (ValueListItemDef)base[name]; }
			set { base[name] = value; }
		}

		public new ValueListItemDef this[Guid guid]
		{
			get { return (ValueListItemDef)base[guid]; }
			set { base[guid] = value; }
		}

		public ValueListItemDef Add(ValueListItemDef value)
		{
			return (ValueListItemDef)base.Add(value);
		}

		/// <summary>
		/// Typed enumeration over the items.
		/// </summary>
		IEnumerator<ValueListItemDef> IEnumerable<ValueListItemDef>.GetEnumerator()
		{
			return new GenericEnumerator<ValueListItemDef>(this);
		}
	}
}
