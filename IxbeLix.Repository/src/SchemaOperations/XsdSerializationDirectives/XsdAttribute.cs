/*
 * Describes one XSD attribute: its default, form, use, simple type, and the field it was
 * correlated with. Copy is a shallow MemberwiseClone, so the clone shares QualifiedName, FieldInfo
 * and TypeDefinition with the original.
 */
using System.Diagnostics;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	[DebuggerDisplay("{DebuggerDisplayText}")]
	internal sealed class XsdAttribute : XsdDirective
	{
		public override XsdDirectiveType Type
		{
			get { return XsdDirectiveType.Attribute; }
		}

		public string DefaultValue;
		public XsdForm Form;
		public XsdAttributeUse Use;
		public IFieldInfo FieldInfo;
		public XsdSimpleType TypeDefinition;

		internal XsdAttribute Copy()
		{
			return (XsdAttribute)MemberwiseClone();
		}
	}
}
