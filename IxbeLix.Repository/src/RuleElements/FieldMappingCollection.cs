using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="FieldMapping"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class FieldMappingCollection : RuleRepositoryDefCollection, IEnumerable<FieldMapping>
	{
		/// <summary>
		/// Public only for the XML serializer. Code passes the parent instead.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public FieldMappingCollection() { }

		internal FieldMappingCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// The cast throws InvalidCastException for an item that is not a FieldMapping. Null passes
		/// through.
		/// </summary>
		public new FieldMapping this[int index]
		{
			get { return (FieldMapping)base[index]; }
			set { base[index] = value; }
		}

		public new FieldMapping this[string name]
		{
			get { return (FieldMapping)base[name]; }
			set { base[name] = value; }
		}

		public new FieldMapping this[Guid guid]
		{
			get { return (FieldMapping)base[guid]; }
			set { base[guid] = value; }
		}

		public FieldMapping Add(FieldMapping value)
		{
			return (FieldMapping)base.Add(value);
		}

		/// <summary>
		/// The explicit IEnumerable&lt;FieldMapping&gt; lets LINQ and typed loops see FieldMapping
		/// items.
		/// </summary>
		IEnumerator<FieldMapping> IEnumerable<FieldMapping>.GetEnumerator()
		{
			return new GenericEnumerator<FieldMapping>(this);
		}
	}
}
