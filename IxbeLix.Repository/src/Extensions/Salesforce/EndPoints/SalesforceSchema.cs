/*
 * Holds XML-serializable metadata that maps entities and fields, keyed by Guid, to Salesforce
 * objects and fields. SalesforceSchemaDef keeps a dictionary of SalesforceObjectMetadata by entity
 * Guid, and each of those keeps a dictionary of SalesforceFieldMetadata by field Guid. The array
 * properties are the serialized form: reading one copies the dictionary values out, and assigning
 * one rebuilds the dictionary. The Get methods create and store missing entries on demand. The end
 * point members return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Extensions.Salesforce.EndPoints
{
	/// <summary>
	/// One Salesforce object mapped to an entity Guid, with its field mappings stored by field Guid
	/// in _fields.
	/// </summary>
	[Serializable, XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public sealed class SalesforceObjectMetadata
	{
		#region .Ctor(s)
		public SalesforceObjectMetadata() { }

		public SalesforceObjectMetadata(Guid ixbeLixEntityGuid)
		{
			IxbeLixEntityGuid = ixbeLixEntityGuid;
		}
		#endregion .Ctor(s)

		#region Properties
		public Guid IxbeLixEntityGuid { get; set; }

		[XmlAttribute]
		public string SingularLabel { get; set; }

		public string ApiName { get; set; }
		public string RelationshipName { get; set; }

		/// <summary>
		/// Each read returns a new array, so replacing its slots leaves the dictionary alone,
		/// though the field objects in it are the same stored instances.
		/// </summary>
		public SalesforceFieldMetadata[] Fields
		{
			get
			{
				var fields = this._fields;
				if (fields == null)
					return null;

				// The order comes from the dictionary's enumeration, not from the order in which
				// fields were assigned.
				return fields.Values.ToArray();
			}

			// Assigning null is ignored and keeps the current fields. Two entries with the same
			// IxbeLixFieldGuid make ToDictionary throw.
			set
			{
				if (value != null)
				{
					this._fields = value.ToDictionary(@field => @field.IxbeLixFieldGuid);
				}
			}
		}
		#endregion Properties

		#region Public API
		/// <summary>
		/// Works as get-or-create: an unknown Guid adds a new field holding only that Guid, so two
		/// calls with the same Guid return the same stored instance. It returns null only when
		/// _fields is null.
		/// </summary>
		public SalesforceFieldMetadata GetSalesforceField(Guid ixbeLixFieldGuid)
		{
			SalesforceFieldMetadata field = null;
			if (_fields != null && !_fields.TryGetValue(ixbeLixFieldGuid, out field))
			{
				field = new SalesforceFieldMetadata(ixbeLixFieldGuid);
				_fields.Add(ixbeLixFieldGuid, field);
			}

			return field;
		}

		public void RemoveSalesforceField(Guid ixbeLixFieldGuid)
		{
			if (_fields != null)
				_fields.Remove(ixbeLixFieldGuid);
		}
		#endregion Public API

		#region Private Fields
		/// <summary>
		/// Starts empty rather than null, so GetSalesforceField can add entries to a newly built
		/// object.
		/// </summary>
		private Dictionary<Guid, SalesforceFieldMetadata> _fields = new Dictionary<Guid, SalesforceFieldMetadata>();
		#endregion Private Fields
	}

	[Serializable, XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public sealed class SalesforceFieldMetadata
	{
		#region .Ctor(s)
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to create instances before
		/// filling in their members.
		/// </summary>
		public SalesforceFieldMetadata() { }

		public SalesforceFieldMetadata(Guid ixbeLixFieldGuid)
		{
			IxbeLixFieldGuid = ixbeLixFieldGuid;
		}
		#endregion .Ctor(s)

		#region Properties
		public Guid IxbeLixFieldGuid { get; set; }

		[XmlAttribute]
		public string FieldLabel { get; set; }

		[XmlAttribute]
		public string FieldName { get; set; }

		[XmlAttribute]
		public string DataType { get; set; }

		public string RelatedEntityType { get; set; }
		public string RelationshipName { get; set; }
		public string RelationshipLookupFieldName { get; set; }

		[XmlAttribute]
		public bool RelationshipAutoLoad
		{
			get { return _relationshipAutoLoad; }
			set { _relationshipAutoLoad = value; }
		}

		[XmlAttribute]
		public bool RelationshipAutoSave
		{
			get { return _relationshipAutoSave; }
			set { _relationshipAutoSave = value; }
		}

		public string ManyToManyRelationshipJoinTableName { get; set; }
		public string ManyToManyRelationshipParentFieldName { get; set; }
		public string ManyToManyRelationshipChildFieldName { get; set; }
		#endregion Properties

		#region Private Fields
		/// <summary>
		/// Both flags default to true, so an object built or deserialized without these attributes
		/// keeps auto load and auto save on.
		/// </summary>
		private bool _relationshipAutoLoad = true;
		private bool _relationshipAutoSave = true;
		#endregion Private Fields
	}

	/// <summary>
	/// Salesforce end point def that owns the object mappings; its schema members mostly report
	/// fixed values.
	/// </summary>
	[Serializable, XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public sealed class SalesforceSchemaDef : EndPointDef, ISchemaEndPoint, ISchemaEndPointInternal
	{
		#region .Ctor(s)
		public SalesforceSchemaDef() { }

		public SalesforceSchemaDef(string name) : base(name) { }
		#endregion .Ctor(s)

		#region Properties

		public DateTime LastUpdateDateTime { get; set; }

		/// <summary>
		/// Mirrors SalesforceFieldMetadata.Fields: fresh array from the getter, null ignored by the
		/// setter, duplicate IxbeLixEntityGuid values throw.
		/// </summary>
		public SalesforceObjectMetadata[] SalesforceObjects
		{
			get
			{
				var objects = this._objects;
				if (objects == null)
					return null;

				return objects.Values.ToArray();
			}

			set
			{
				if (value != null)
				{
					this._objects = value.ToDictionary(obj => obj.IxbeLixEntityGuid);
				}
			}
		}
		#endregion Properties

		#region Public API
		/// <summary>
		/// Same get-or-create as GetSalesforceField: an unknown entity Guid stores a new object
		/// carrying only that Guid, and that object's own field map starts empty.
		/// </summary>
		public SalesforceObjectMetadata GetSalesforceObject(Guid entityId)
		{
			SalesforceObjectMetadata obj = null;
			if (_objects != null && !_objects.TryGetValue(entityId, out obj))
			{
				obj = new SalesforceObjectMetadata(entityId);
				_objects.Add(entityId, obj);
			}

			return obj;
		}

		/// <summary>
		/// Removing an absent Guid does nothing, because Dictionary.Remove just returns false.
		/// </summary>
		public void RemoveSalesforceObjectMetadata(Guid entityId)
		{
			if (_objects != null)
				_objects.Remove(entityId);
		}
		#endregion Public API

		#region Private Fields
		private Dictionary<Guid, SalesforceObjectMetadata> _objects = new Dictionary<Guid, SalesforceObjectMetadata>();
		#endregion Private Fields

		#region EndPointDef Implementation

		public override EndPointType EndPointType
		{
			get { return EndPointType.SalesforceCrm; }
		}

		/// <summary>
		/// The description is the end point's Name, unchanged.
		/// </summary>
		public override string EndPointDescription
		{
			get { return Name; }
		}

		public override bool SupportsOverrideString
		{
			get { return false; }
		}

		#endregion EndPointDef Implementation

		#region ISchemaEndPointInternal Implementation

		/// <summary>
		/// Entries here are keyed by Guid, not by name, so a rename leaves nothing to update.
		/// </summary>
		void ISchemaEndPointInternal.OnDefRenaming(RuleRepositoryDefRenameEventArgs e)
		{
		}

		/// <summary>
		/// No schema cache is built; callers receive null.
		/// </summary>
		ISchemaCache ISchemaEndPointInternal.BuildSchemaCache(ISchemaEndPointInternal endPointOverride)
		{
			return null;
		}

		#endregion ISchemaEndpointInternal Implementation

		#region ISchemaEndPoint Implementation

		/// <summary>
		/// Always reports activated, and any assigned value is discarded.
		/// </summary>
		bool ISchemaEndPoint.SchemaIsActivated
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// Reports EntityDefsInfo.Empty, so this end point supplies no entity defs.
		/// </summary>
		EntityDefsInfo ISchemaEndPoint.EntityDefsInfo
		{
			get { return EntityDefsInfo.Empty; }
		}

		/// <summary>
		/// This and the two flags below all read false.
		/// </summary>
		bool ISchemaEndPoint.SupportCircularReferences
		{
			get { return false; }
		}

		bool ISchemaEndPoint.BindEnumerationFieldsToValueLists
		{
			get { return false; }
		}

		bool ISchemaEndPoint.CreateConstraintsForEnumerationFields
		{
			get { return false; }
		}

		#endregion ISchemaEndPoint Implementation
	}
}
