using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="NameExpressionPairDef"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class NameExpressionPairDefCollection : RuleRepositoryDefCollection, IEnumerable<NameExpressionPairDef>
	{
		/// <summary>
		/// Public only for the XML serializer. Code passes the parent instead.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public NameExpressionPairDefCollection() { }

		internal NameExpressionPairDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// The cast throws InvalidCastException for an item that is not a NameExpressionPairDef.
		/// Null passes through.
		/// </summary>
		public new NameExpressionPairDef this[int index]
		{
			get { return (NameExpressionPairDef)base[index]; }
			set { base[index] = value; }
		}

		public new NameExpressionPairDef this[string name]
		{
			get { return (NameExpressionPairDef)base[name]; }
			set { base[name] = value; }
		}

		public new NameExpressionPairDef this[Guid guid]
		{
			get { return (NameExpressionPairDef)base[guid]; }
			set { base[guid] = value; }
		}

		public NameExpressionPairDef Add(NameExpressionPairDef value)
		{
			return (NameExpressionPairDef)base.Add(value);
		}

		/// <summary>
		/// The explicit IEnumerable&lt;NameExpressionPairDef&gt; lets LINQ and typed loops see
		/// NameExpressionPairDef items.
		/// </summary>
		IEnumerator<NameExpressionPairDef> IEnumerable<NameExpressionPairDef>.GetEnumerator()
		{
			return new GenericEnumerator<NameExpressionPairDef>(this);
		}
	}
}
