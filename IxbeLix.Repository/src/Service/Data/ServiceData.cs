using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;
using System.Reflection;

namespace IxbeLix.Repository.Service.Data
{
	//Note: this class must be independent of any WCF concepts (not dependent on System.ServiceModel).
	//It is the canonical data class for the repository.

	#region RuleAppSchema class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[KnownType(typeof(NamedDef))]
	[KnownType(typeof(SchemaEndpoint))]
	[KnownType(typeof(SchemaEntity))]
	[KnownType(typeof(SchemaAssemblyDefEndpoint))]
	public class RuleAppSchema
	{
		#region BuildDefLookupDictionary

		internal static Dictionary<Guid, RuleRepositoryDefBase> BuildDefLookupDictionary(RuleApplicationDef ruleapp)
		{
			Dictionary<Guid, RuleRepositoryDefBase> ret = new Dictionary<Guid, RuleRepositoryDefBase>();
			// Dictionary.Add throws ArgumentException if two visited defs share a guid, so a
			// ruleapp with duplicate guids cannot be indexed here.
			ruleapp.VisitDefs(delegate(RuleRepositoryDefBase def) { ret.Add(def.Guid, def); });
			return ret;
		}

		#endregion

		#region ReplaceSchema

		[Obfuscation]
		internal static void ReplaceSchema(RuleApplicationDef ruleapp, SchemaSharingInfo sharingInfo)
		{
			if (ruleapp == null)
			{
				throw new ArgumentNullException("ruleapp");
			}
			else if (sharingInfo == null)
			{
				throw new ArgumentNullException("sharingInfo");
			}

			//Remove the schema invariant defs from the ruleapp...
			foreach (NamedDef def in RuleAppSchema.Create(ruleapp).Defs)
			{
				RuleRepositoryDefBase existingDef = ruleapp.LookupItemReturnNull(def.Guid);
				existingDef.ParentCollection.Remove(existingDef);
			}

			//Add the new schema-specific defs...
			for (int i = 0; i < sharingInfo.SchemaDefs.Count; i++)
			{
				// SchemaDefs builds a fresh list on every access by parsing each DefXml, so every
				// iteration of this loop parses the whole set again; each item is a new instance.
				RuleRepositoryDefBase def = sharingInfo.SchemaDefs[i];
				// Defs that are not an entity, a data element or an endpoint are skipped without
				// any error.
				if (def is EntityDef)
				{
					ruleapp.Entities.Add(def as EntityDef);
					//Entities being added due to schema replace should be catalog state none
					RuleRepositoryDefBase.SetRecursiveCatalogState(def, CatalogState.None);
				}
				else if (def is DataElementDef)
				{
					DataElementDef dataElementDef = def as DataElementDef;
					dataElementDef.IsCatalogSchema = true;
					ruleapp.DataElements.Add(dataElementDef);
					//Data elements being added due to schema replace should be catalog state none
					RuleRepositoryDefBase.SetRecursiveCatalogState(def, CatalogState.None);
				}
				else if (def is EndPointDef)
				{
					(def as EndPointDef).IsCatalogSchema = true;
					ruleapp.EndPoints.Add(def as EndPointDef);
					//Endpoints being added due to schema replace should be catalog state none
					RuleRepositoryDefBase.SetRecursiveCatalogState(def, CatalogState.None);
				}
			}

			//Make the ruleapp reflect that it now has a schema assigned to it.
			ruleapp.SchemaGuid = sharingInfo.SchemaInfo.Key.Guid;
			ruleapp.SchemaRevision = sharingInfo.SchemaInfo.Key.InternalRevision;
			ruleapp.SchemaPublicRevision = sharingInfo.SchemaInfo.PublicRevision;
			// This may be null when the sharing info carries no permission XML.
			ruleapp.SchemaSecurityPermissions = sharingInfo.SecurityPermissions;
			ruleapp.SchemaCatalogSharingState = CatalogSharingState.SharedAsSchema;
		}

		#endregion

		#region UnsharingSchema

		[Obfuscation]
		internal static void UnshareSchema(RuleApplicationDef ruleapp)
		{
			if (ruleapp == null)
			{
				throw new ArgumentNullException("ruleapp");
			}

			//This step should occur before the guids of the ruleapp itself get updated.
			RuleAppSchema ruleappSchema = RuleAppSchema.Create(ruleapp);

			// Only the schema guid is replaced; SchemaRevision, SchemaPublicRevision and the
			// sharing state are left as they were.
			ruleapp.SchemaGuid = Guid.NewGuid();	//this way the ruleapp will no longer indicate that it has an active schema attached

            // The order of operations is significant here because it indirectly influences
            // the order in which the Defs are added back to the ruleapp and that needs to
            // be in the same order that was ultimately returned from persistence providers.
            // Ultimately, in code like below, contained defs will tend to come after the parent.
            Dictionary<Guid, Guid> webServiceIDs = new Dictionary<Guid, Guid>();
            // Guids lists entities first, then endpoints, each in dictionary enumeration order;
            // this is the order in which defs receive their new ids.
            foreach (Guid guid in ruleappSchema.Guids)
            {
                RuleRepositoryDefBase def = ruleapp.LookupItemReturnNull(guid);
                Guid newID = Guid.NewGuid();
                if(def is WebServiceDef)
                {
                    // WebServiceDef effects keeping track of generated informationt that 
                    //needs to be accoutned for
                    webServiceIDs.Add(def.Guid, newID);
                }
                def.Guid = newID;
            }
            // This pass runs after every guid has changed, so OriginDefIDs entries that refer to
            // anything other than a renamed web service keep their old value.
            foreach (RuleRepositoryDefBase rb in ruleapp.EndPoints)
            {
                if (rb is AssemblyDef)
                {
                    AssemblyDef a = rb as AssemblyDef;
                    for(int i=0; i<a.OriginDefIDs.Count; i++)
                    {
                        Guid guid = a.OriginDefIDs[i];
                        if(webServiceIDs.ContainsKey(guid))
                        {
                            a.OriginDefIDs[i] = webServiceIDs[guid];
                        }
                    }
                }
            }
		}

		#endregion

		#region Create

		[DebugUtility(IxbeLix.Common.Utilities.DebugUtilityType.Service)]
		[Obfuscation]
		public static RuleAppSchema Create(RuleApplicationDef ruleapp)
		{
			if (ruleapp == null)
			{
				throw new ArgumentNullException("ruleapp");
			}
			else if (ruleapp.Name.Contains("."))	//Unfortunately we're stuck with this limitation at this point.
			{
				//Note: the name is used to generate a Schema metadata for a schema/ruleapp.  An exception is thrown
				//if the name contains periods because it causes problems when the metadata gets generated inside
				//web services.
				throw new RepositoryServiceException("Ruleapp names containing the period character ('.') are not compatible with the schema metadata generator.");
			}

			// Any failure while the defs are collected, including a duplicate guid among entities
			// or among endpoints, is rethrown wrapped in RuleAppSchemaGenerationException; the
			// argument and name checks above are thrown unwrapped.
			try
			{
				RuleAppSchema ret = new RuleAppSchema();
				ret._guid = ruleapp.SchemaGuid;
				ret._revision = ruleapp.SchemaRevision;
				ret._publicRevision = ruleapp.SchemaPublicRevision;

				//Serialize (individually) all entities, endpoints, etc. to the returned structure...
				foreach (EntityDef entity in ruleapp.Entities)
				{
					ret._entities.Add(entity.Guid, SchemaEntity.Create(entity));
				}
				foreach (EndPointDef endPoint in ruleapp.EndPoints.Where(endPoint => endPoint.IsSchemaElement))
				{
					// Assembly defs are stored as the derived type so that their web-service
					// origin is kept, which ContainsGeneratedAssemblyDef and
					// HasGeneratedAssemblyDefs depend on.
					if (endPoint is AssemblyDef)
					{
						ret._endpoints.Add(endPoint.Guid, SchemaAssemblyDefEndpoint.Create(endPoint as AssemblyDef));
					}
					else
					{
						ret._endpoints.Add(endPoint.Guid, SchemaEndpoint.Create(endPoint));
					}
				}

				return ret;
			}
			catch (Exception ex)
			{
				throw new RuleAppSchemaGenerationException(ex);
			}
		}

		#endregion

		#region UpdateGuidReferences

		[Obfuscation]
		internal void UpdateGuidReferences(Guid oldGuid, Guid newGuid)
		{
			// Only the first match is rewritten: the schema's own guid, then an entity key, then
			// an endpoint key.
			if (this.Guid == oldGuid)
			{
				_guid = newGuid;
			}
			else if (_entities.ContainsKey(oldGuid))
			{
				SchemaEntity entity = _entities[oldGuid];
				// The key cannot be changed in place, so the entry is removed and added again
				// under the new guid; Add throws if newGuid is already a key.
				_entities.Remove(oldGuid);
				entity.UpdateGuidReferences(oldGuid, newGuid);
				_entities.Add(newGuid, entity);
			}
			else if (_endpoints.ContainsKey(oldGuid))
			{
				SchemaEndpoint endpoint = _endpoints[oldGuid];
				_endpoints.Remove(oldGuid);
				endpoint.UpdateGuidReferences(oldGuid, newGuid);
				_endpoints.Add(newGuid, endpoint);

				if (endpoint.DefType == typeof(WebServiceDef))
				{
					//Renaming a web service needs special consideration: the generated assembly def endpoints
					//also need to be updated.
					foreach (SchemaEndpoint ep in _endpoints.Values)
					{
						if (ep is SchemaAssemblyDefEndpoint)
						{
							ep.UpdateGuidReferences(oldGuid, newGuid);
						}
					}
				}
			}
		}

		#endregion

		#region ContainsGeneratedAssemblyDef

		[Obfuscation]
		internal bool ContainsGeneratedAssemblyDef(Guid guid)
		{
			return _endpoints.Values.Any(ep => (ep is SchemaAssemblyDefEndpoint)
				  && (ep as SchemaAssemblyDefEndpoint).GeneratedFromWebServiceEndpoint && ep.Guid == guid);
		}

		#endregion

		#region HasGeneratedAssemblyDefsProperty

		[Obfuscation]
		internal bool HasGeneratedAssemblyDefs
		{
			get
			{
				return _endpoints.Values
					.OfType<SchemaAssemblyDefEndpoint>().Any(ep => ep.GeneratedFromWebServiceEndpoint);
			}
		}

		#endregion

		#region UpdateRevision

		[Obfuscation]
		internal void UpdateRevision(Guid defGuid, int newInternalRevision)
		{
			// An unknown defGuid leaves the schema unchanged.
			if (defGuid == _guid)
			{
				_revision = newInternalRevision;
			}
			else
			{
				NamedDef nameddef = null;
				if (_entities.ContainsKey(defGuid))
				{
					nameddef = _entities[defGuid];
				}
				else if (_endpoints.ContainsKey(defGuid))
				{
					nameddef = _endpoints[defGuid];
				}

				if (nameddef != null)
				{
					// Def replaces the whole Def value, keeping the guid and type and changing
					// only the internal revision.
					nameddef.Def = Def.Create(nameddef.Guid, newInternalRevision, nameddef.DefType);
				}
			}
		}

		#endregion

		#region Guids

		[Obfuscation]
		internal IEnumerable<Guid> Guids
		{
			get
			{
				// The list is copied at once, so the guids are a snapshot that stays valid while
				// the defs are renamed.
				return new List<NamedDef>(this.Defs).ConvertAll<Guid>(def => def.Guid);
			}
		}

		#endregion

		#region Defs

		[Obfuscation]
		internal IEnumerable<NamedDef> Defs
		{
			get
			{
				// Entities are always yielded before endpoints; UnshareSchema relies on this
				// order.
				foreach (SchemaEntity entity in this.Entities)
				{
					yield return entity;
				}

				foreach (SchemaEndpoint endpoint in this.Endpoints)
				{
					yield return endpoint;
				}
			}
		}

		#endregion

		#region C'tor

		private RuleAppSchema()
		{
			_entities = new Dictionary<Guid, SchemaEntity>();
			_endpoints = new Dictionary<Guid, SchemaEndpoint>();
		}

		#endregion

		#region Fields

		[Obfuscation]
		[DataMember]
		private Guid _guid;

		[Obfuscation]
		[DataMember]
		private int _revision;

		[Obfuscation]
		[DataMember]
		private int _publicRevision;

		[Obfuscation]
		[DataMember]
		private Dictionary<Guid, SchemaEntity> _entities;

		[Obfuscation]
		[DataMember]
		private Dictionary<Guid, SchemaEndpoint> _endpoints;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the guid of the underlying schema ruleapp.
		/// </summary>
		public Guid Guid
		{
			get { return _guid; }
		}

		/// <summary>
		/// Gets the internal revision of the underlying schema ruleapp.
		/// </summary>
		public int Revision
		{
			get { return _revision; }
		}

		/// <summary>
		/// Gets the public revision of the underlying schema ruleapp.
		/// </summary>
		public int PublicRevision
		{
			get { return _publicRevision; }
		}

		/// <summary>
		/// Gets whether or not the schema contains the given def.
		/// </summary>
		/// <param name="guid">The guid of the def to check.</param>
		/// <returns></returns>
		public bool Contains(Guid guid)
		{
			return ContainsEntity(guid) || ContainsEndpoint(guid);
		}

		/// <summary>
		/// Gets whether or not the schema contains the given entity.
		/// </summary>
		/// <param name="guid">The guid of the entity to check.</param>
		/// <returns></returns>
		public bool ContainsEntity(Guid guid)
		{
			return _entities.ContainsKey(guid);
		}

		/// <summary>
		/// Gets the <see cref="SchemaEntity"/> with the specified guid.
		/// </summary>
		/// <param name="guid">The guid of the entity def to retrieve.</param>
		/// <returns></returns>
		public SchemaEntity GetEntity(Guid guid)
		{
			// Throws KeyNotFoundException for an unknown guid; call ContainsEntity first.
			return _entities[guid];
		}

		/// <summary>
		/// Gets a collection of the entities the schema contains.
		/// </summary>
		public IEnumerable<SchemaEntity> Entities
		{
			get { return _entities.Values; }
		}

		/// <summary>
		/// Gets whether or not the schema contains the given endpoint.
		/// </summary>
		/// <param name="guid">The guid of the endpoint to check.</param>
		public bool ContainsEndpoint(Guid guid)
		{
			return _endpoints.ContainsKey(guid);
		}

		/// <summary>
		/// Gets the <see cref="SchemaEndpoint"/> with the specified guid.
		/// </summary>
		/// <param name="guid">The guid of the endpoint def to retrieve.</param>
		public SchemaEndpoint GetEndpoint(Guid guid)
		{
			// Throws KeyNotFoundException for an unknown guid; call ContainsEndpoint first.
			return _endpoints[guid];
		}

		/// <summary>
		/// Gets a collection of the endpoints the schema contains.
		/// </summary>
		public IEnumerable<SchemaEndpoint> Endpoints
		{
			get { return _endpoints.Values; }
		}

		#endregion
	}

	#endregion

	#region SchemaEntity class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[KnownType(typeof(NamedDef))]
	public class SchemaEntity : NamedDef
	{
		#region C'tor

		private SchemaEntity()
		{
		}

		#endregion 

		#region Create

		[Obfuscation]
		internal static SchemaEntity Create(EntityDef def)
		{
			if (def == null)
			{
				throw new ArgumentNullException("def");
			}
			else
			{
				SchemaEntity ret = new SchemaEntity();
				NamedDef.Init(ret, def);
				return ret;
			}
		}

		#endregion
	}

	#endregion

	#region SchemaEndpoint class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[KnownType(typeof(NamedDef))]
	public class SchemaEndpoint : NamedDef
	{
		#region C'tor

		protected SchemaEndpoint()
		{
			_boundEntities = new List<Guid>();
		}

		#endregion

		#region Create

		[Obfuscation]
		internal static SchemaEndpoint Create(EndPointDef def)
		{
			if (def == null)
			{
				throw new ArgumentNullException("def");
			}
			else
			{
				SchemaEndpoint ret = new SchemaEndpoint();
				NamedDef.Init(ret, def);
				return ret;
			}
		}

		#endregion

		#region BoundEntities

		[Obfuscation]
		internal void AddBoundEntity(Guid entityGuid)
		{
			// Duplicates are ignored, so each entity guid appears at most once.
			if (!_boundEntities.Contains(entityGuid))
			{
				_boundEntities.Add(entityGuid);
			}
		}

		[Obfuscation]
		[DataMember]
		private List<Guid> _boundEntities;

		/// <summary>
		/// Returns a collection of the entities the endpoints is bound to specifically
		/// (as opposed to those entities being bound to the endpoint via inheritence).
		/// </summary>
		public IEnumerable<Guid> BoundEntities
		{
			get { return _boundEntities; }
		}

		#endregion
	}

	#region SchemaAssemblyDefEndpoint class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[KnownType(typeof(NamedDef))]
	[KnownType(typeof(SchemaEndpoint))]
	public class SchemaAssemblyDefEndpoint : SchemaEndpoint
	{
		#region C'tor

		protected SchemaAssemblyDefEndpoint()
		{
			// Guid.Empty means the endpoint was not generated from a web service.
			_webServiceEndpoint = Guid.Empty;
		}

		#endregion

		#region Create

		[Obfuscation]
		internal static SchemaEndpoint Create(AssemblyDef def)
		{
			if (def == null)
			{
				throw new ArgumentNullException("def");
			}
			else
			{
				SchemaAssemblyDefEndpoint ret = new SchemaAssemblyDefEndpoint();
				NamedDef.Init(ret, def);
				if (def.OriginDefIDsSpecified)
				{
					// Only the first origin id is recorded; any further OriginDefIDs are ignored.
					ret._webServiceEndpoint = def.OriginDefIDs[0];
				}
				return ret;
			}
		}

		#endregion

		#region UpdateGuidReferences

		[Obfuscation]
		internal override void UpdateGuidReferences(Guid oldGuid, Guid newGuid)
		{
			base.UpdateGuidReferences(oldGuid, newGuid);
			if (_webServiceEndpoint == oldGuid)
			{
				_webServiceEndpoint = newGuid;
			}
		}

		#endregion

		#region GeneratedFromWebServiceEndpoint

		[Obfuscation]
		[DataMember]
		private Guid _webServiceEndpoint;

		/// <summary>
		/// Gets whether or not the assembly def is generated from a web service endpoint.
		/// </summary>
		public bool GeneratedFromWebServiceEndpoint
		{
			get { return _webServiceEndpoint != Guid.Empty; }
		}

		/// <summary>
		/// Gets the guid of the web service endpoint the assembly is generated from.
		/// </summary>
		public Guid WebServiceEndpoint
		{
			get { return _webServiceEndpoint; }
		}

		#endregion
	}

	#endregion

	#endregion

	#region NamedDef class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[KnownType(typeof(Def))]
	public abstract class NamedDef : IEquatable<NamedDef>
	{
		#region Initializer

		protected static void Init(NamedDef namedDef, RuleRepositoryDefBase def)
		{
			namedDef._def = Def.FromDefBase(def);
			namedDef._name = def.Name;
			// Guid.Empty marks a def held directly by the ruleapp.
			namedDef._parent = (def.Parent != null) ? def.Parent.Guid : Guid.Empty;
		}

		#endregion

		#region UpdateGuidReferences

		[Obfuscation]
		internal virtual void UpdateGuidReferences(Guid oldGuid, Guid newGuid)
		{
			if (_def.Guid == oldGuid)
			{
				// After a guid change the internal revision is reset to 1.
				_def = Def.Create(newGuid, 1, _def.DefType);
			}
		}

		#endregion

		#region Properties

		[Obfuscation]
		[DataMember]
		private Def _def;
		[Obfuscation]
		[DataMember]
		private string _name;
		[Obfuscation]
		[DataMember]
		private Guid _parent;

		[Obfuscation]
		internal Def Def
		{
			get { return _def; }
			set { _def = value; }

		}

		/// <summary>
		/// Gets the guid of the def.
		/// </summary>
		public Guid Guid
		{
			get { return _def.Guid; }
		}

		/// <summary>
		/// Gets the internal revision of the def.
		/// </summary>
		public int Revision
		{
			get { return _def.InternalRevision; }
		}

		/// <summary>
		/// Gets the type of the def.
		/// </summary>
		public Type DefType
		{
			get { return _def.DefType; }
		}

		/// <summary>
		/// Gets the name of the def.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the <see cref="Guid"/> of the parent of this def.  If this def has no parent def, 
		/// i.e. it is contained directly by the <see cref="RuleApplicationDef"/>, then this property
		/// will return <see cref="Guid.Empty"/>.
		/// </summary>
		public Guid Parent
		{
			get { return _parent; }
		}

		#endregion

		#region IEquatable<NamedDef> Members

		public bool Equals(NamedDef other)
		{
			if (other == null)
			{
				// A null argument throws instead of returning false.
				throw new ArgumentException("other");
			}

			// Equality rests only on the Def, so the name and the parent are ignored.
			return _def.Equals(other._def);
		}

		#endregion
	}

	#endregion

	#region SaveResult class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[KnownType(typeof(Def))]
	public class SaveResult
	{
		#region

		[DataMember]
		public List<Def> ModifiedSchemaDefs = new List<Def>();
		[DataMember]
		public List<Def> ModifiedDefs = new List<Def>();
		[DataMember]
		public List<Def> RemovedDefs = new List<Def>();
		[DataMember]
		public List<Def> NewDefs = new List<Def>();
		[DataMember]
		public List<Def> AddedExistingDefs = new List<Def>();

		#endregion

		#region UpdateRuleApp

		[Obfuscation]
		internal virtual void UpdateRuleApp(RuleApplicationDef ruleapp)
		{
			if (ruleapp == null)
			{
				throw new ArgumentNullException("ruleapp");
			}

			// New defs are applied with true and modified schema defs with false; the other lists
			// are not written back to the ruleapp.
			Def.UpdateRevisionsIxbeLixApp(ruleapp, this.NewDefs, true);
			Def.UpdateRevisionsIxbeLixApp(ruleapp, this.ModifiedSchemaDefs, false);
		}

		#endregion

		#region HasAnyChanges

		public bool HasAnyChanges
		{
			get
			{
				return this.ModifiedSchemaDefs.Count > 0 || this.ModifiedDefs.Count > 0 || this.RemovedDefs.Count > 0 || this.NewDefs.Count > 0 || this.AddedExistingDefs.Count > 0;
			}
		}

		#endregion

		#region C'tor

		internal SaveResult()
		{
		}

		#endregion
	}

	#endregion

	#region SchemaSharingInfo class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SchemaSharingInfo
	{
		#region Fields

		[DataMember]
		public DefInfo SchemaInfo;
		[Obfuscation]
		[DataMember]
		internal string PermissionXml;
		[Obfuscation]
		[DataMember]
		internal List<DefXml> SchemaDefXmls = new List<DefXml>();

		#endregion

		#region SchemaDefs property

		public IList<RuleRepositoryDefBase> SchemaDefs
		{
			get
			{
				List<RuleRepositoryDefBase> retList = new List<RuleRepositoryDefBase>();
				for (int i = 0; i < SchemaDefXmls.Count; i++)
				{
					retList.Add(DefXml.ToDef(SchemaDefXmls[i]));
				}
				return retList;
			}
		}

		#endregion

		#region SecurityPermissions property

		public SecurityPermissionCollection SecurityPermissions
		{
			get
			{
				// Both null and empty permission XML yield no collection.
				if (string.IsNullOrEmpty(this.PermissionXml)) { return null; }

				System.IO.StringReader reader = null;
				try
				{
					// The DataContract root name and namespace are rewritten to the names
					// XmlSerializer expects for SecurityPermissionCollection. The rewritten text
					// is stored back into PermissionXml, so later reads find no more to replace.
					PermissionXml = PermissionXml.Replace("SchemaSecurityPermissions", "SecurityPermissionCollection");
					PermissionXml = PermissionXml.Replace("xmlns=\"http://www.ixbelix.com/XmlSchema/Schema\"", string.Empty);

					System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
					// With no resolver, external entities and DTDs are not fetched while the XML
					// loads.
					doc.XmlResolver = null;
					doc.LoadXml(PermissionXml);
					// The xsi and xs prefixes are declared on the root so that type attributes
					// using them resolve during deserialization.
					System.Xml.XmlAttribute xa = doc.CreateAttribute("xmlns", "xsi", "http://www.w3.org/2000/xmlns/");
					xa.Value = "http://www.w3.org/2001/XMLSchema-instance";
					doc.DocumentElement.Attributes.Append(xa);
					System.Xml.XmlAttribute xa2 = doc.CreateAttribute("xmlns", "xs", "http://www.w3.org/2000/xmlns/");
					xa2.Value = "http://www.w3.org/2001/XMLSchema";
					doc.DocumentElement.Attributes.Append(xa2);

					System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SecurityPermissionCollection));
					reader = new System.IO.StringReader(doc.OuterXml);
					return (SecurityPermissionCollection)serializer.Deserialize(reader);
				}
				finally
				{
					if (reader != null) { reader.Dispose(); }
				}
			}
		}

		#endregion

		#region C'tor

		internal SchemaSharingInfo()
		{
		}

		#endregion
	}

	#endregion

	#region SearchParameters class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SearchParameters
	{
		#region Fields

		[Obfuscation]
		[DataMember]
		private string _text;

		[Obfuscation]
		[DataMember]
		private Guid _defGuid;

		[Obfuscation]
		[DataMember]
		private DefSearchType _searchType;

		#endregion

		#region Properties

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		public Guid DefGuid
		{
			get { return _defGuid; }
		}

		public DefSearchType SearchType
		{
			get { return _searchType; }
			set { _searchType = value; }
		}

		#endregion

		#region Factory methods

		public static SearchParameters CreateForDefName(string defName)
		{
			if (string.IsNullOrEmpty(defName))
			{
				// An empty name is rejected with ArgumentNullException, the same as null; the
				// other text factories below behave the same way.
				throw new ArgumentNullException("defName");
			}

			return new SearchParameters() { _text = defName, _searchType = DefSearchType.DefName };
		}

		public static SearchParameters CreateForEntityName(string entityName)
		{
			if (string.IsNullOrEmpty(entityName))
			{
				throw new ArgumentNullException("entityName");
			}

			return new SearchParameters() { _text = entityName, _searchType = DefSearchType.EntityName };
		}

		/// <summary>
		/// Any guid is accepted here, Guid.Empty included.
		/// </summary>
		public static SearchParameters CreateForDefGuid(Guid defGuid)
		{
			return new SearchParameters() { _defGuid = defGuid, _searchType = DefSearchType.DefGuid };
		}

		public static SearchParameters CreateForXmlBlob(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				throw new ArgumentNullException("text");
			}

			return new SearchParameters() { _text = text, _searchType = DefSearchType.XmlBlob };
		}
		
		public static SearchParameters CreateForComments(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				throw new ArgumentNullException("text");
			}
			
			return new SearchParameters() { _text = text, _searchType=DefSearchType.Comments };
		}
		
		public static SearchParameters CreateForDisplayName(string displayName)
		{
			if (string.IsNullOrEmpty(displayName))
			{
				throw new ArgumentNullException("displayName");
			}
			
			return new SearchParameters() { _text = displayName, _searchType=DefSearchType.DisplayName };
		}

		public static SearchParameters CreateForAttributes(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				throw new ArgumentNullException("text");
			}

			return new SearchParameters() { _text = text, _searchType = DefSearchType.Attributes };
		}

		public static SearchParameters CreateForRuleExpressions(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				throw new ArgumentNullException("text");
			}

			return new SearchParameters() { _text = text, _searchType = DefSearchType.RuleExpressions };
		}

		#endregion

		#region C'tor

		private SearchParameters()
		{
		}

		#endregion
	}

	#endregion

	#region SearchResult class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SearchResult
	{
		#region Fields

		[Obfuscation]
		[DataMember]
		private List<SearchParameters> _criteria;

		[Obfuscation]
		[DataMember]
		private Dictionary<DefInfo, List<DefInfo>> _matches;

		[Obfuscation]
		[DataMember]
		private Dictionary<DefInfo, bool> _appActivation;

		#endregion

		#region Properties

		[Obfuscation]
		internal List<SearchParameters> Criteria
		{
			get { return _criteria; }
		}

		public Dictionary<DefInfo, List<DefInfo>> MatchingDefs
		{
			get { return _matches; }
		}

		public Dictionary<DefInfo, bool> RuleAppActivationFlags
		{
			get { return _appActivation; }
		}

		#endregion

		#region C'tor

		internal SearchResult(Dictionary<DefInfo, List<DefInfo>> matches, Dictionary<DefInfo, bool> ruleappActivation, List<SearchParameters> criteria)
		{
			if (matches == null)
			{
				throw new ArgumentNullException("matches");
			}
			else if (ruleappActivation == null)
			{
				throw new ArgumentNullException("ruleappActivation");
			}
			else if (criteria == null)
			{
				throw new ArgumentNullException("criteria");
			}

			// The dictionaries are kept by reference, so changes the caller makes later are
			// visible through this result.
			_matches = matches;
			_appActivation = ruleappActivation;
			_criteria = criteria;
		}

		#endregion
	}

	#endregion

	#region StaleDefInfo class

	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[KnownType(typeof(DefInfo))]
	[KnownType(typeof(CheckinInfo))]
	public class StaleDefInfo
	{
		#region Fields

		[Obfuscation]
		[DataMember]
		private Dictionary<DefInfo, CheckinInfo> _defs = new Dictionary<DefInfo, CheckinInfo>();

		[Obfuscation]
		[DataMember]
		private Dictionary<Guid, bool> _correlated = new Dictionary<Guid, bool>();

		#endregion

		#region C'tor

		internal StaleDefInfo()
		{
		}

		#endregion

		#region Internal methods

		[Obfuscation]
		internal void Add(DefInfo def, CheckinInfo checkin, bool revisionIsCorrelated)
		{
			// Both dictionaries are filled together; a repeated def or guid throws on Add,
			// possibly after _defs has already been updated.
			_defs.Add(def, checkin);
			_correlated.Add(def.Key.Guid, revisionIsCorrelated);
		}

		#endregion

		#region Public properties

		public int Count
		{
			get { return _defs.Count; }
		}

		public IEnumerable<DefInfo> Defs
		{
			get { return _defs.Keys; }
		}

		public CheckinInfo this[Guid defGuid]
		{
			get
			{
				CheckinInfo ret = null;
				// This is a linear scan by guid, and it returns null when nothing matches, whereas
				// the DefInfo indexer throws.
				foreach (DefInfo def in this.Defs)
				{
					if (def.Key.Guid == defGuid)
					{
						ret = _defs[def];
						break;
					}
				}
				return ret;
			}
		}

		public CheckinInfo this[DefInfo defInfo]
		{
			get { return _defs[defInfo]; }
		}

		public bool IsCorrelated(Guid defGuid)
		{
			// Throws KeyNotFoundException for a guid that was never added.
			return _correlated[defGuid];
		}

		public IEnumerable<DefInfo> CorrelatedDefs
		{
			get
			{
				foreach (DefInfo def in this.Defs)
				{
					if (_correlated[def.Key.Guid])
					{
						yield return def;
					}
				}
			}
		}

		public IEnumerable<DefInfo> NonCorrelatedDefs
		{
			get
			{
				foreach (DefInfo def in this.Defs)
				{
					if (!_correlated[def.Key.Guid])
					{
						yield return def;
					}
				}
			}
		}

		#endregion
	}

	#endregion
}
