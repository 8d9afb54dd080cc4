using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="FireEventActionArgDef"/> arguments.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class FireEventActionArgDefCollection : RuleRepositoryDefCollection, IEnumerable<FireEventActionArgDef>
	{
		/// <summary>
		/// Public only for the XML serializer. Code uses the constructor that takes the parent,
		/// which the owning action supplies.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public FireEventActionArgDefCollection() { }

		internal FireEventActionArgDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// Direct casts: an item of another type throws InvalidCastException, and a null item comes
		/// back as null.
		/// </summary>
		public new FireEventActionArgDef this[int index]
		{
			get { return (FireEventActionArgDef)base[index]; }
			set { base[index] = value; }
		}

		public new FireEventActionArgDef this[string name]
		{
			get { return (FireEventActionArgDef)base[name]; }
			set { base[name] = value; }
		}

		public new FireEventActionArgDef this[Guid guid]
		{
			get { return (FireEventActionArgDef)base[guid]; }
			set { base[guid] = value; }
		}

		public FireEventActionArgDef Add(FireEventActionArgDef value)
		{
			return (FireEventActionArgDef)base.Add(value);
		}

		/// <summary>
		/// The explicit IEnumerable&lt;FireEventActionArgDef&gt; gives LINQ and typed foreach
		/// FireEventActionArgDef items.
		/// </summary>
		IEnumerator<FireEventActionArgDef> IEnumerable<FireEventActionArgDef>.GetEnumerator()
		{
			return new GenericEnumerator<FireEventActionArgDef>(this);
		}
	}
}
