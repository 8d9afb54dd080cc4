using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// A collection of <see cref="ValueListReferenceParameterDef"/> values, the arguments of a referenced value list.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ValueListReferenceParameterDefCollection : RuleRepositoryDefCollection, IEnumerable<ValueListReferenceParameterDef>
	{
		/// <summary>
		/// Exists for XML serialization, which needs a public parameterless constructor. Other code
		/// uses the internal constructor, which records the parent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ValueListReferenceParameterDefCollection() { }

		internal ValueListReferenceParameterDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// Reads cast to ValueListReferenceParameterDef, so an entry of any other type raises
		/// InvalidCastException. Setters pass the value to the base unchanged.
		/// </summary>
		public new ValueListReferenceParameterDef this[int index]
		{
			get { return (ValueListReferenceParameterDef)base[index]; }
			set { base[index] = value; }
		}

		public new ValueListReferenceParameterDef this[string name]
		{
			get { return (ValueListReferenceParameterDef)base[name]; }
			set { base[name] = value; }
		}

		public new ValueListReferenceParameterDef this[Guid guid]
		{
			get { return (ValueListReferenceParameterDef)base[guid]; }
			set { base[guid] = value; }
		}

		public ValueListReferenceParameterDef Add(ValueListReferenceParameterDef value)
		{
			return (ValueListReferenceParameterDef)base.Add(value);
		}

		/// <summary>
		/// Typed enumeration of the parameters.
		/// </summary>
		IEnumerator<ValueListReferenceParameterDef> IEnumerable<ValueListReferenceParameterDef>.GetEnumerator()
		{
			return new GenericEnumerator<ValueListReferenceParameterDef>(this);
		}
	}
}
