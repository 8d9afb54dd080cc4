using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="FieldDef"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class FieldDefCollection : RuleRepositoryDefCollection, IEnumerable<FieldDef>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public FieldDefCollection() { }

		/// <summary>
		/// The internal constructor ties the collection to its owner.
		/// </summary>
		internal FieldDefCollection(IParent parent) : base(parent) { }

		public new FieldDef this[int index]
		{
			get { return (FieldDef)base[index]; }
			set { base[index] = value; }
		}

		public new FieldDef this[string name]
		{
			get { return (FieldDef)base[name]; }
			set { base[name] = value; }
		}

		/// <summary>
		/// This indexer is read-only; the name and the useNameCache flag go to the base lookup
		/// unchanged.
		/// </summary>
		public new FieldDef this[string name, bool useNameCache]
		{
			get { return (FieldDef)base[name, useNameCache]; }
		}

		public new FieldDef this[Guid guid]
		{
			// The typed indexers cast whatever the base returns, so an item of another type
			// throws.
			get { return (FieldDef)base[guid]; }
			set { base[guid] = value; }
		}

		public FieldDef Add(FieldDef value)
		{
			return (FieldDef)base.Add(value);
		}

		IEnumerator<FieldDef> IEnumerable<FieldDef>.GetEnumerator()
		{
			// Enumerates the same items as the base collection, typed as FieldDef.
			return new GenericEnumerator<FieldDef>(this);
		}
	}
}
