using System;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The entities and fields found by the last import of an external schema endpoint, with the
	/// import and synchronization dates. Entities and fields marked IsSelected are the ones the rule
	/// application takes over on synchronization.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	public class EntityDefsInfo : IParent
	{
		/// <summary>
		/// An empty instance for endpoints that keep no imported schema.
		/// </summary>
		public static readonly EntityDefsInfo Empty = new EntityDefsInfo();

		private EntityDefInfoCollection _entityDefInfos;

		public EntityDefsInfo()
		{
			_entityDefInfos = new EntityDefInfoCollection(this);
		}

		/// <summary>
		/// The endpoint that owns the imported schema; its entities report it as their parent.
		/// </summary>
		[XmlIgnore]
		public IParent Parent { get; set; }

		RuleRepositoryDefBase IParent.TheRuleRepositoryDefBase
		{
			get { return Parent?.TheRuleRepositoryDefBase; }
		}

		public EntityDefInfoCollection EntityDefInfos
		{
			get { return _entityDefInfos; }
			set
			{
				_entityDefInfos = value;
				if (_entityDefInfos != null)
				{
					_entityDefInfos._itemParent = this;
				}
			}
		}

		/// <summary>
		/// Messages gathered during the import.
		/// </summary>
		public string[] Notes { get; set; }

		public DateTime LastImportDateTime { get; set; }

		public DateTime LastSyncDateTime { get; set; }

		/// <summary>
		/// The import time of the schema the last synchronization applied.
		/// </summary>
		public DateTime LastSyncImportDateTime { get; set; }

		/// <summary>
		/// The imported XML schema text, when the schema came from an XSD.
		/// </summary>
		public string XmlSchemaString { get; set; }

		/// <summary>
		/// True when the schema describes an ADO.NET data set.
		/// </summary>
		public bool IsDataSet { get; set; }

		/// <summary>
		/// True once an import has been done and found at least one entity.
		/// </summary>
		public bool ValidImportExists()
		{
			return LastImportDateTime != DateTime.MinValue && EntityDefInfos.Count > 0;
		}

		/// <summary>
		/// True when the rule application was synchronized with the schema at or after the last import.
		/// </summary>
		public bool LastImportHasBeenSynced()
		{
			return LastSyncDateTime >= LastImportDateTime;
		}

		/// <summary>
		/// Marks the schema as not synchronized since the last import.
		/// </summary>
		public void ClearHasBeenSynced()
		{
			LastSyncDateTime = DateTime.MinValue;
		}

		/// <summary>
		/// Finds the entity imported from the given source name; an empty namespace matches any
		/// namespace. Returns null when there is none.
		/// </summary>
		public EntityDefInfo GetEntityDefInfoByMappedFQName(string mappedSourceEntityName, string entityNamespace)
		{
			return EntityDefInfos.FirstOrDefault(entity => entity.MappedSourceEntityName == mappedSourceEntityName
				&& (string.IsNullOrEmpty(entityNamespace) || entity.Namespace == entityNamespace));
		}

		public string ObjectToXML()
		{
			return XmlSerializationUtility.ObjectToXML(this);
		}
	}
}
