using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// Base class of the value list data elements: lists of values with display texts.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[XmlInclude(typeof(InlineValueListDef))]
	[XmlInclude(typeof(SqlValueListDef))]
	public abstract class ValueListDef : DataElementDef
	{
		protected ValueListDef()
		{
		}

		protected ValueListDef(string name)
			: base(name)
		{
		}
	}
}
