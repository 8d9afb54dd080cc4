using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Stands for the schema of a rule application (its entities and fields as one unit, with
	/// the rule application's SchemaGuid and SchemaRevision) where the catalog refers to
	/// definitions by type.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class RuleApplicationSchemaDef : RuleRepositoryDefBase
	{
		public RuleApplicationSchemaDef()
		{
		}
	}
}
