using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Shared;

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

		private string _fullTypeName;

		/// <summary>
		/// The CLR type's full name; with no assembly type named, the CLR type of the rule data type.
		/// </summary>
		[XmlAttribute]
		public string FullTypeName
		{
			get { return _fullTypeName ?? (string.IsNullOrEmpty(AssemblyName) ? TypeUtils.GetTypeFromEnumTypeEquivalent(DataType)?.FullName : null); }
			set { _fullTypeName = value; }
		}

		/// <summary>
		/// Only a named type is written; the data type's own CLR type follows from DataType.
		/// </summary>
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool FullTypeNameSpecified
		{
			get { return _fullTypeName != null; }
			set { }
		}
	}
}
