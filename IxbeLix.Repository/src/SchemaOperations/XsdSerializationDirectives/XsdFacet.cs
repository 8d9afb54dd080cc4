/*
 * Immutable pair of an XSD facet's kind name and its value, both kept as raw strings.
 */
using System.Diagnostics;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	[DebuggerDisplay("Type = {FacetTypeName}, Value = {Value}")]
	internal class XsdFacet
	{
		public readonly string FacetTypeName;
		public readonly string Value;

		public XsdFacet(string facetTypeName, string value)
		{
			FacetTypeName = facetTypeName;
			Value = value;
		}
	}
}
