/*
 * Describes an XSD element particle: its default, abstract and nillable flags, form, referenced
 * element and type. It counts as a collection when MaxOccurs exceeds 1.
 */
using System;
using System.Diagnostics;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	[DebuggerDisplay("{DebuggerDisplayText}")]
	internal sealed class XsdElement : XsdParticle
	{
		public override XsdDirectiveType Type
		{
			get { return XsdDirectiveType.Element; }
		}

		public string DefaultValue;
		public bool IsAbstract;
		public bool IsNillable;
		public XsdForm Form;
		public XsdElement Ref;
		public XsdType TypeDefinition;

		public bool IsCollection
		{
			get { return MaxOccurs > 1; }
		}

		public bool IsRefElement
		{
			get { return Ref != null; }
		}

		/// <summary>
		/// Shallow clone, so Ref, TypeDefinition and FieldInfo stay shared with the original.
		/// </summary>
		public override XsdParticle Copy()
		{
			return (XsdParticle)MemberwiseClone();
		}
	}
}
