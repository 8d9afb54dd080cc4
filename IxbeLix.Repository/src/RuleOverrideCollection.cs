using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="RuleOverride"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleOverrideCollection : RuleRepositoryDefCollection, IEnumerable<RuleOverride>
	{
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor. It is hidden from editor
		/// completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleOverrideCollection() { }

		internal RuleOverrideCollection(IParent parent) : base(parent) { }

		public new RuleOverride this[int index]
		{
			// Only the int indexer is typed here. Other lookups go through the base and return
			// untyped items.
			get { return (RuleOverride)base[index]; }
			set { base[index] = value; }
		}

		public RuleOverride Add(RuleOverride value)
		{
			return (RuleOverride)base.Add(value);
		}

		IEnumerator<RuleOverride> IEnumerable<RuleOverride>.GetEnumerator()
		{
			return new GenericEnumerator<RuleOverride>(this);
		}
	}
}
