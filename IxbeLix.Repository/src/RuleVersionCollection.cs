using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="RuleVersion"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleVersionCollection : RuleRepositoryDefCollection, IEnumerable<RuleVersion>
	{
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor. It is hidden from editor
		/// completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleVersionCollection() { }

		internal RuleVersionCollection(IParent parent) : base(parent) { }

		public new RuleVersion this[int index]
		{
			// The cast throws InvalidCastException if the base holds an item that is not a
			// RuleVersion.
			get { return (RuleVersion)base[index]; }
			set { base[index] = value; }
		}

		public RuleVersion Add(RuleVersion value)
		{
			return (RuleVersion)base.Add(value);
		}

		IEnumerator<RuleVersion> IEnumerable<RuleVersion>.GetEnumerator()
		{
			return new GenericEnumerator<RuleVersion>(this);
		}
	}
}
