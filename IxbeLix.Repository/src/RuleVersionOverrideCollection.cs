using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="RuleVersionOverride"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleVersionOverrideCollection : RuleRepositoryDefCollection, IEnumerable<RuleVersionOverride>
	{
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor. It is hidden from editor
		/// completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleVersionOverrideCollection() { }

		internal RuleVersionOverrideCollection(IParent parent) : base(parent) { }

		public new RuleVersionOverride this[int index]
		{
			// The cast throws InvalidCastException if the base holds an item of another type.
			get { return (RuleVersionOverride)base[index]; }
			set { base[index] = value; }
		}

		public RuleVersionOverride Add(RuleVersionOverride value)
		{
			return (RuleVersionOverride)base.Add(value);
		}

		IEnumerator<RuleVersionOverride> IEnumerable<RuleVersionOverride>.GetEnumerator()
		{
			return new GenericEnumerator<RuleVersionOverride>(this);
		}
	}
}
