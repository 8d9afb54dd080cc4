using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.UDFs
{
	/// <summary>
	/// The type of a user-defined function's return value or argument: a rule data type, with the
	/// entity name for entity types and the CLR type for types taken from an assembly.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class UdfTypeInfo
	{
		[XmlAttribute]
		public DataType DataType { get; set; }

		[XmlAttribute]
		public string DataTypeEntityName { get; set; }

		[XmlAttribute]
		public bool IsCollection { get; set; }

		[XmlAttribute]
		public string AssemblyName { get; set; }

		[XmlAttribute]
		public string FullTypeName { get; set; }
	}
}
