/*
 * Template enums for array argument layout, template source and syntax source. The first
 * serializes by member name through DataContract and XmlType; the other two are hidden from
 * IntelliSense.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Templates
{
	[Serializable, DataContract, XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public enum TemplateArgumentArrayType
	{
		[EnumMember]
		None,
		[EnumMember]
		InLine,
		[EnumMember]
		MultiLine,
		[EnumMember]
		BulletList
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum TemplateDefSource
	{
		StandardTemplate,
		CustomTemplate
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum TemplateSyntaxSource
	{
		Expression,
		Builder,
		Designer
	}
}
