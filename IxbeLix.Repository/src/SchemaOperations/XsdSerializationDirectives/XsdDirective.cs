/*
 * Base for all XSD directives: each reports its kind through Type and carries a qualified name,
 * and the debugger shows both, writing {[Anonymous]} when the name is null.
 */
using System.Diagnostics;
using System.Xml;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	[DebuggerDisplay("{DebuggerDisplayText}")]
	internal abstract class XsdDirective
	{
		public abstract XsdDirectiveType Type { get; }
		public XmlQualifiedName QualifiedName;

		protected string DebuggerDisplayText
		{
			get { return string.Format("{0}: {1}", Type, QualifiedName == null ? "{[Anonymous]}" : QualifiedName.ToString()); }
		}
	}
}
