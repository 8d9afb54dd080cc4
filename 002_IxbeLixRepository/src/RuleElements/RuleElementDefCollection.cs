using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of rule elements, see <see cref="RuleElementDef"/>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleElementDefCollection : RuleRepositoryDefCollection, IEnumerable<RuleElementDef>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleElementDefCollection() { }

		internal RuleElementDefCollection(IParent parent) : base(parent) { }

		public new RuleElementDef this[int index]
		{
			get { return (RuleElementDef)base[index]; }
			set { base[index] = value; }
		}

		public new RuleElementDef this[string name]
		{
			get { return (RuleElementDef)base[name]; }
			set { base[name] = value; }
		}

		public new RuleElementDef this[Guid guid]
		{
			get { return (RuleElementDef)base[guid]; }
			set { base[guid] = value; }
		}

		public RuleElementDef Add(RuleElementDef value)
		{
			return (RuleElementDef)base.Add(value);
		}

		IEnumerator<RuleElementDef> IEnumerable<RuleElementDef>.GetEnumerator()
		{
			return new GenericEnumerator<RuleElementDef>(this);
		}
	}
}
