using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.UDFs
{
	/// <summary>
	/// The arguments of a user-defined function, in declaration order.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class UdfArgumentDefCollection : RuleRepositoryDefCollection, IEnumerable<UdfArgumentDef>
	{
		/// <summary>
		/// XML serialization needs a public parameterless constructor. It is hidden from editors,
		/// so code builds the collection through the internal constructor with a parent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UdfArgumentDefCollection() { }

		internal UdfArgumentDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// Each typed indexer casts what the base stores, so an item of another type raises
		/// InvalidCastException on read.
		/// </summary>
		public new UdfArgumentDef this[int index]
		{
			get { return (UdfArgumentDef)base[index]; }
			set { base[index] = value; }
		}

		public new UdfArgumentDef this[string name]
		{
			get { return (UdfArgumentDef)base[name]; }
			set { base[name] = value; }
		}

		public new UdfArgumentDef this[Guid guid]
		{
			get { return (UdfArgumentDef)base[guid]; }
			set { base[guid] = value; }
		}

		public UdfArgumentDef Add(UdfArgumentDef value)
		{
			return (UdfArgumentDef)base.Add(value);
		}

		/// <summary>
		/// The explicit implementation gives foreach typed UdfArgumentDef items in declaration
		/// order.
		/// </summary>
		IEnumerator<UdfArgumentDef> IEnumerable<UdfArgumentDef>.GetEnumerator()
		{
			return new GenericEnumerator<UdfArgumentDef>(this);
		}
	}
}
