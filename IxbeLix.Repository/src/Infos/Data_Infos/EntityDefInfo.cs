using System;
using System.Xml.Serialization;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository
{
	/// <summary>
	/// An entity found by importing an external schema: the entity def the schema describes, the
	/// source name and namespace it was mapped from, and whether it is selected for use.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	public class EntityDefInfo : EntityDef
	{
		public EntityDefInfo()
		{
		}

		public EntityDefInfo(string name, string mappedSourceEntityName, string entityNamespace, bool isSelected)
			: base(name)
		{
			MappedSourceEntityName = mappedSourceEntityName;
			Namespace = entityNamespace;
			IsSelected = isSelected;
		}

		/// <summary>
		/// Whether the entity is taken over into the rule application on synchronization.
		/// </summary>
		public bool IsSelected { get; set; }

		/// <summary>
		/// The name of the type or table the entity was imported from.
		/// </summary>
		public string MappedSourceEntityName { get; set; }

		/// <summary>
		/// The source name without any "prefix:" namespace prefix.
		/// </summary>
		[XmlIgnore]
		public string MappedSourceEntityNameWithoutNamespace
		{
			get
			{
				if (MappedSourceEntityName == null)
					return null;
				int index = MappedSourceEntityName.IndexOf(':');
				return index < 0 ? MappedSourceEntityName : MappedSourceEntityName.Substring(index + 1);
			}
		}

		/// <summary>
		/// The XML namespace of the source type, or null when it has none.
		/// </summary>
		public string Namespace { get; set; }

		/// <summary>
		/// For an anonymous type, the namespace of the element it was declared in.
		/// </summary>
		public string AnonymousParentNamespace { get; set; }

		/// <summary>
		/// Whether the schema tells dates from date-times.
		/// </summary>
		public bool SchemaSupportsDateAndDateTime { get; set; }

		/// <summary>
		/// The global elements that have this entity's type.
		/// </summary>
		public XmlQualifiedNameInfo[] XsdElements { get; set; }

		/// <summary>
		/// True when the entity was imported from a data set table.
		/// </summary>
		public bool IsDataSet { get; set; }

		/// <summary>
		/// Copied from the endpoint when the entity is bound; not saved with the schema.
		/// </summary>
		[XmlIgnore]
		public bool SchemaSupportsCircularReferences { get; set; }

		/// <summary>
		/// The class this entity was imported from, when its endpoint is an assembly; else null.
		/// </summary>
		[XmlIgnore]
		public new AssemblyDef.ClassInfo BoundEntityTypeInfo
		{
			get { return (Parent as AssemblyDef)?.ClassInfos.GetByFullName(MappedSourceEntityName); }
		}

		/// <summary>
		/// Gives the entity and everything in it new identities.
		/// </summary>
		public void ReGuid()
		{
			AssignNewGuids();
		}

		/// <summary>
		/// The imported schema this entity belongs to, found through its endpoint.
		/// </summary>
		[XmlIgnore]
		public EntityDefsInfo ThisEntityDefsInfo
		{
			get { return (Parent as ISchemaEndPoint)?.EntityDefsInfo; }
		}

		/// <summary>
		/// Returns a plain entity def with this entity's name and its fields converted to plain
		/// field defs.
		/// </summary>
		public EntityDef ConvertToEntityDef()
		{
			var entityDef = new EntityDef(Name);
			foreach (FieldDefInfo fieldDefInfo in Fields)
			{
				entityDef.Fields.Add(fieldDefInfo.ConvertToFieldDef());
			}
			return entityDef;
		}
	}
}
