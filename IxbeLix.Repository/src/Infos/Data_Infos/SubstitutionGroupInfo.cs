using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The entities that may stand in for an imported field's entity type through an XML schema
	/// substitution group, by their mapped source names.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	public class SubstitutionGroupInfo
	{
		private List<string> _subClassMappedEntityNames = new List<string>();

		public List<string> SubClassMappedEntityNames
		{
			get { return _subClassMappedEntityNames; }
			set { _subClassMappedEntityNames = value ?? new List<string>(); }
		}

		/// <summary>
		/// True when no substitute entity is known.
		/// </summary>
		[XmlIgnore]
		public bool IsEmpty
		{
			get { return _subClassMappedEntityNames.Count == 0; }
		}
	}
}
