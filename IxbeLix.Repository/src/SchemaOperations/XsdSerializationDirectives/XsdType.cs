/*
 * Abstract base for XSD type directives: an optional simple base type, required content flags, and
 * a String data-type default.
 */
using IxbeLix.Common.Xml.Schema;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	internal abstract class XsdType : XsdDirective
	{
		public XsdSimpleType BaseSimpleType;

		public abstract bool HasSimpleContent { get; }

		public abstract bool IsPopulated { get; }

		public virtual XsdDataType XsdDataType => XsdDataType.String;
	}
}
