using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Serialization;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of rule elements, see <see cref="RuleElementDef"/>. It writes and reads its items through the
	/// rule XML writer and reader, which (unlike the XmlSerializer) take the rule elements that write their own XML.
	/// </summary>
	[Serializable]
	public class RuleElementDefCollection : RuleRepositoryDefCollection, IEnumerable<RuleElementDef>, IXmlSerializable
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

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			var rs = new RuleXmlReader(reader);
			AddRange(this is RuleSetDefBaseCollection ? rs.Read_RuleSetDefBaseCollection() : rs.Read_RuleElementDefCollection());
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			new RuleXmlWriter(writer).Write_RuleElementDefCollectionItems(this);
		}
	}
}
