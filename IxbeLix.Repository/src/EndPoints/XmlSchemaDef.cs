/*
 * Describes an XML schema endpoint: the imported entity and field layout in EntityDefsInfo, the
 * XSD source (an explicit path, the last imported file name, or embedded schemas) and the options
 * that shape an import. GetCachedLatestXmlSchemaDefController builds a controller lazily and keeps
 * it until it is cleared or replaced. In file mode the XSD from a URL or an existing file is
 * imported into a copy of this definition; in embedded mode the stored schemas are loaded into a
 * controller over this instance. Renaming an entity definition updates the fields that refer to it
 * by name. Most boolean options have a matching Specified property, so XML serialization writes
 * them only when they differ from their defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Threading;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Xml.Schema.Xsd;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Data;
using IxbeLix.Repository.ViewsAndControllers;

namespace IxbeLix.Repository.EndPoints
{
	/// <summary>
	/// Registers InternalXmlSchemaDef with the serializer, so instances of that subclass held where
	/// an XmlSchemaDef is expected can be written and read back.
	/// </summary>
	[XmlInclude(typeof(InternalXmlSchemaDef))]//we need to include our internal subclass, so it will be serialized when an InternalXmlSchemaDef object graph is serialized
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[Serializable]
	public class XmlSchemaDef : EndPointDef, ISchemaEndPoint, ISchemaEndPointInternal, IDataSetSchemaEndPoint
	{
		[Obfuscation]
		internal static readonly string ReservedAttribute_AttributeFormDefaultIsUnQualified = "AttributeFormDefaultIsUnQualified";
		[Obfuscation]
		internal static readonly string ReservedAttribute_ElementFormDefaultIsUnQualified = "ElementFormDefaultIsUnQualified";

		private EntityDefsInfo _entityDefsInfo;
		private string _xsdPath;
		/// <summary>
		/// Cached result of HasXsdTypes, stored as the lower-case string "true" or "false", or null
		/// while not yet computed; the EntityDefsInfo setter resets it to null.
		/// </summary>
		private string _hasOneOrMoreSubstitutionGroupInfos;

		#region "Obsolete"
		private bool _schemaIsActivated = true;
		#endregion

		#region "New properties for RWue 3.3"

		/// <summary>
		/// Initial values of the import options; the constructor that takes useEmbeddedXsd and
		/// enableXsdValidation overwrites the first two.
		/// </summary>
		private bool _enableXsdValidation = EnableXsdValidationDefault;
		[Obfuscation]
		internal static readonly bool UseEmbeddedXsdDefault = true;
		[Obfuscation]
		internal static readonly bool EnableXsdValidationDefault = true;
		private bool _useEmbeddedXsd = UseEmbeddedXsdDefault;
		private const bool CreateChildFieldsDefault = true;
		private const bool AutoSelectDependenciesDefault = true;
		private const bool IgnoreReadonlySettingsDefault = false;
		private bool _createChildFields = CreateChildFieldsDefault;
		private bool _autoSelectDependencies = AutoSelectDependenciesDefault;
		private bool _ignoreReadonlySettings;
		private const bool CreateEntitiesForAnonymousComplexTypesDefault = true;
		private bool _createEntitiesForAnonymousComplexTypes = CreateEntitiesForAnonymousComplexTypesDefault;
		private EmbeddedXmlSchema[] _embeddedSchema;
		private DataType _defaultImportEntityDataType = DataType.Entity;
		private const bool AllowGetXmlWithDupInstancesDefault = false;
		private bool _allowGetXmlWithDupInstances = AllowGetXmlWithDupInstancesDefault;
		private string _lastImportedFileName;
		private const bool IsInternalDefault = false;
		private bool _isInternal = IsInternalDefault;
		/// <summary>
		/// Not serialized, so a deserialized or new instance starts without a cached controller and
		/// builds one on demand.
		/// </summary>
		[NonSerialized]
		private XmlSchemaDefController _cachedLatestXmlSchemaDefControllerInstance;
		/// <summary>
		/// When it has a value, IsDataSet returns it instead of scanning the entities; not
		/// serialized.
		/// </summary>
		[NonSerialized,Obfuscation]
		internal bool? _isDataSetOverride;

		/// <summary>
		/// Every constructor applies these to the two enumeration auto-properties.
		/// </summary>
		private const bool _defaultBindEnumerationFieldsToValueList = true;
		private const bool _defaultCreateContstraintsForEnumerationFields = false;
		#endregion

		#region "Cached XML Schema Def Controller Management"

		/// <summary>
		/// Returns the cached controller and builds one only when none is cached. The path is taken
		/// from xmlSchemaDefXsdPathToUse (its XsdPath, or its LastImportedFileName when that is
		/// null), not from this instance, so an override can name a different file. A null path
		/// returns null without caching anything. Every failure, including the RuleExceptions
		/// raised inside, is rethrown as a RuleException that keeps only the message.
		/// </summary>
		[Obfuscation]
		internal XmlSchemaDefController GetCachedLatestXmlSchemaDefController(XmlSchemaDef xmlSchemaDefXsdPathToUse, bool useIsolatedAppDomain)
		{
			try
			{
				if (_cachedLatestXmlSchemaDefControllerInstance == null)
				{
					var xsdPath = xmlSchemaDefXsdPathToUse.GetXsdPath();
					if (xsdPath == null)
					{
						return null;
					}
					// The import goes into a copy with the same GUIDs, so this instance's entity
					// layout is left as it is; the copy is attached to this instance's rule
					// application when it is internal, and to this instance's parent otherwise.
					var currDef = (XmlSchemaDef)CopyWithSameGuids();
					if (currDef.IsInternal)
						((InternalXmlSchemaDef)currDef).RuleAppDef = IsInternal ? ((InternalXmlSchemaDef)this).RuleAppDef : GetRuleApp();
					else
						currDef.SetParent(Parent);
					var ctlr = new XmlSchemaDefController(currDef, null);

					string localXsdPath = null;
					// An HTTP path or an existing local file is used as it is. Otherwise, with
					// embedded schemas off, an empty path returns null and any other path throws;
					// with embedded schemas on, localXsdPath stays null and is not used.
					if (XmlSerializationUtility.HttpPath.Match(xsdPath).Success || File.Exists(xsdPath))
					{
						localXsdPath = xsdPath;
					}
					else if (!UseEmbeddedXsd)
					{
						if (string.IsNullOrEmpty(xsdPath))
						{
							return null;
						}
						throw new RuleException(string.Format("An XSD does not exist at the specified path ('{0}'), and UseEmbeddedXsd is not selected.", xsdPath));
					}
					// In embedded mode the file path plays no part: the cached controller is built
					// over this instance and loads its embedded schemas, and ctlr and currDef are
					// discarded.
					if (!UseEmbeddedXsd)
					{
						ctlr.Import(localXsdPath, true, useIsolatedAppDomain, UseEmbeddedXsd, IgnoreReadonlySettings, CreateChildFields);
						// Internal caches of the copy are initialized only after the import has
						// filled it.
						currDef.InitializeAllInternalCaches();
						_cachedLatestXmlSchemaDefControllerInstance = ctlr;
					}
					else
					{
						_cachedLatestXmlSchemaDefControllerInstance = new XmlSchemaDefController(this);
						_cachedLatestXmlSchemaDefControllerInstance.LoadEmbeddedSchema(this);
					}
				}
				return _cachedLatestXmlSchemaDefControllerInstance;
			}
			catch (Exception x)
			{
				throw new RuleException("Could not load XSD - either a valid runtime XSD path or null must be specified via session.EndPointOverrides: " + x.Message);
			}
		}

		/// <summary>
		/// Handles an entity definition rename. Each entity-typed field of every entity in
		/// entityDefsInfo whose DataTypeEntityName equals the old name is switched to the new one;
		/// for example, renaming Customer to Client changes a field typed Customer to Client.
		/// Nothing changes while the owning def is being serialized or when the renamed def is not
		/// an EntityDefInfo.
		/// </summary>
		internal static void EntityDefInfoOnDefRenaming(RuleRepositoryDefBase def, EntityDefsInfo entityDefsInfo, RuleRepositoryDefRenameEventArgs e)
		{
			if (!def.SerializeInProgress)
			{
				try
				{
					if (e.Def is EntityDefInfo)
					{
						foreach (EntityDefInfo entityDefInfo in entityDefsInfo.EntityDefInfos)
						{
							var fieldInfos = entityDefInfo.GetAllFields();
							foreach (FieldDefInfo fieldDefInfo in fieldInfos)
							{
								if (fieldDefInfo.IsAnEntityDataType && fieldDefInfo.DataTypeEntityName == e.Def.Name)
								{
									fieldDefInfo.DataTypeEntityName = e.NewName;
								}
							}
						}
					}
				}
				catch (Exception x)
				{
					throw new RuleException(string.Format("An exception occurred while propagating a def name change: {0} ({1}).", x.Message, x.GetType().Name), x.InnerException);
				}
			}
		}

		[Obfuscation]
		internal XmlSchemaDefController GetCachedLatestXmlSchemaDefController(XmlSchemaDef xmlSchemaDefXsdPathToUse)
		{
			// Passes true for useIsolatedAppDomain.
			return GetCachedLatestXmlSchemaDefController(xmlSchemaDefXsdPathToUse, true);
		}

		[Obfuscation]
		internal void ClearLatestCachedXmlSchemaDefController()
		{
			// After clearing, the next GetCachedLatestXmlSchemaDefController call builds a new
			// controller.
			SetCachedLatestXmlSchemaDefController(null);
		}

		[Obfuscation]
		internal void SetCachedLatestXmlSchemaDefController(XmlSchemaDefController ctrlr)
		{
			// Stores the controller as given; later calls return a non-null value without any path
			// check.
			_cachedLatestXmlSchemaDefControllerInstance = ctrlr;
		}
		#endregion

		#region "ISchemaEndPoint"

		bool ISchemaEndPoint.SchemaIsActivated
		{
			get { return SchemaIsActivated; }
			set { SchemaIsActivated = value; }
		}

		EntityDefsInfo ISchemaEndPoint.EntityDefsInfo
		{
			get { return this.EntityDefsInfo; }
		}

		string ISchemaEndPoint.Name
		{
			get { return Name; }
		}

		/// <summary>
		/// Circular references are supported exactly when IsDataSet is true.
		/// </summary>
		bool ISchemaEndPoint.SupportCircularReferences
		{
			get { return IsDataSet; }
		}
		#endregion

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { EntityDefsInfo.EntityDefInfos };
		}

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return "XML Schema Definition"; }
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			RepositoryValidation.CheckFor_BlankOrInvalidName(this, Name, false, errors);
			// An import that exists but has not been synced since it ran is reported together with
			// the import's date.
			if (EntityDefsInfo.ValidImportExists() && !EntityDefsInfo.LastImportHasBeenSynced())
			{
				errors.Add(RepositoryValidationErrors.EndpointNotSynchronizedToSchemaSinceLastImport(this, "XML Schema", Name, EntityDefsInfo.LastImportDateTime.ToShortDateString()));
			}

			if (UseEmbeddedXsd && !HasEmbeddedXsd)
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "'UseEmbeddedXsd' is enabled, but no embedded XML schemas were found."));
			}

		}

		/// <summary>
		/// The copy's synced flag is cleared, so if a valid import exists, validation reports the
		/// copy as not synchronized.
		/// </summary>
		public override RuleRepositoryDefBase Copy()
		{
			var copy = (XmlSchemaDef)base.Copy();
			copy.EntityDefsInfo.ClearHasBeenSynced();
			return copy;
		}
		#region "ISchemaEndPointInternal"

		void ISchemaEndPointInternal.OnDefRenaming(RuleRepositoryDefRenameEventArgs e)
		{
			EntityDefInfoOnDefRenaming(this, EntityDefsInfo, e);
		}

		ISchemaCache ISchemaEndPointInternal.BuildSchemaCache(ISchemaEndPointInternal endPointOverride)
		{
			throw new NotSupportedException("Method no longer supported.");
		}

		#endregion



		#region "Member Sanity"

		/// <summary>
		/// Bundles a parsed schema with an XmlSchemaSet holding only that schema, a lock for access
		/// to it and a two-level lookup from strings to types.
		/// </summary>
		[Obfuscation(ApplyToMembers = true)]
		internal sealed class XmlSchemaCache : AssemblyDef.MemberInfoCache
		{
			public readonly XmlSchema Schema;
			public readonly XmlSchemaSet SchemaSet;
			public readonly FiniteTimeoutLockAcquisitor SchemaLock;
			public readonly Dictionary<string, Dictionary<string, Type>> TypeLookup;

			public XmlSchemaCache(XmlSchema schema)
			{
				Schema = schema;
				SchemaSet = new XmlSchemaSet();
				SchemaSet.Add(Schema);
				SchemaLock = new FiniteTimeoutLockAcquisitor("XmlSchemaCacheLock");
				TypeLookup = new Dictionary<string, Dictionary<string, Type>>();
			}
		}
		#endregion
		#region "Constructors"

		public XmlSchemaDef()
		{
			BindEnumerationFieldsToValueLists = _defaultBindEnumerationFieldsToValueList;
			CreateConstraintsForEnumerationFields = _defaultCreateContstraintsForEnumerationFields;
		}

		public XmlSchemaDef(string name)
			: base(name)
		{
			BindEnumerationFieldsToValueLists = _defaultBindEnumerationFieldsToValueList;
			CreateConstraintsForEnumerationFields = _defaultCreateContstraintsForEnumerationFields;
		}

		/// <summary>
		/// Use when the schema def is *not* using GZip or Embedded schemas.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="xsdPath"></param>
		public XmlSchemaDef(string name, string xsdPath)
			: this(name, xsdPath, false, true)
		{
		}

		/// <summary>
		/// Use when the schema def *IS* using GZip or Embedded schemas.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="xsdPath"></param>
		/// <param name="useEmbeddedXsd"></param>
		/// <param name="enableXsdValidation"></param>
		public XmlSchemaDef(string name, string xsdPath, bool useEmbeddedXsd, bool enableXsdValidation)
			: this(name)
		{
			// Assigned after the name-only constructor has run, so these values replace the field
			// initializer defaults.
			_useEmbeddedXsd = useEmbeddedXsd;
			_enableXsdValidation = enableXsdValidation;
			XsdPath = xsdPath;
		}
		#endregion
		#region "RuleRepositoryDef Implementation"

		public override bool SupportsOverrideString
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Specifies the type of RuleRepositoryDef.  Meant to be used by subclass authors to indicate a specific known type.
		/// </summary>
		public override EndPointType EndPointType
		{
			get { return EndPointType.XmlSchema; }
		}
		#endregion

		#region Properties

		/// <summary>
		/// A value in _isDataSetOverride wins; otherwise the result is true as soon as any entity
		/// definition is a data set, and false when none is or there are none.
		/// </summary>
		[XmlIgnore]
		public bool IsDataSet
		{
			get
			{
				if (_isDataSetOverride.HasValue)
				{
					return _isDataSetOverride.Value;
				}
				foreach (EntityDefInfo entityDefInfo in EntityDefsInfo.EntityDefInfos)
				{
					if (entityDefInfo.IsDataSet)
					{
						return true;
					}
				}
				return false;
			}
		}

		public string GetXsdPath()
		{
			// Falls back to the last imported file only when XsdPath is null; for example, XsdPath
			// null and LastImportedFileName "a.xsd" gives "a.xsd".
			return _xsdPath ?? LastImportedFileName;
		}

		/// <summary>
		/// Obsolete - use GetXsdPath()
		/// </summary>
		public string XsdPath
		{
			get { return _xsdPath; }
			set { _xsdPath = value; }
		}

		public DataType DefaultImportEntityDataType
		{
			get { return _defaultImportEntityDataType; }
			set { _defaultImportEntityDataType = value; }
		}

		[ModelProperty]
		public EntityDefsInfo EntityDefsInfo
		{
			get 
			{
				// Created on first read and parented to this instance, so the getter never returns
				// null, even after null has been assigned.
				if (_entityDefsInfo == null)
				{
					_entityDefsInfo = new EntityDefsInfo();
					_entityDefsInfo.Parent = this;
				}
				return _entityDefsInfo;
			}
			set 
			{ 
				_entityDefsInfo = value;
				if (value != null)
				{
					value.Parent = this;
				}
				// Replacing the layout clears the HasXsdTypes cache and calls
				// ResetExternalSchemaDef on each entity of the rule application, if there is one.
				_hasOneOrMoreSubstitutionGroupInfos = null;
				ResetCachedEntityDefInfoReferences();
			}
		}

		private void ResetCachedEntityDefInfoReferences()
		{
			var ruleApp = GetRuleApp();
			if (ruleApp != null)
			{
				foreach (EntityDef entityDef in ruleApp.Entities)
				{
					entityDef.ResetExternalSchemaDef();
				}
			}
		}

		[ModelProperty]
		public virtual bool AllowGetXmlWithDupInstances
		{
			get { return _allowGetXmlWithDupInstances; }
			set { _allowGetXmlWithDupInstances = value; }
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool AllowGetXmlWithDupInstancesSpecified
		{
			// Written only when true, its non-default value; IgnoreReadonlySettingsSpecified and
			// IsInternalSpecified follow the same rule.
			get { return AllowGetXmlWithDupInstances; }
			set{}
		}

		[ModelProperty]
		public string LastImportedFileName
		{
			get { return _lastImportedFileName; }
			set { _lastImportedFileName = value; }
		}

		//Added to make it easier to associate the name of an xml schema end point (a .xsd file)
		//to a field that might need to be bound to that particular schema endpoint associated
		//with a particular entity.
		[XmlIgnore]
		public override string EndPointDescription
		{
			get
			{
				return this.Name;
			}
		}

		#region "Obsolete"

		[ModelProperty]
		public bool SchemaIsActivated
		{
			get { return _schemaIsActivated; }
			set { _schemaIsActivated = value; }
		}
		/// <summary>
		/// Determine whether the schema has XSD-specific type constructs (xsi:type, substitution groups (up next), etc.).
		/// </summary>
		public bool HasXsdTypes
		{
			get
			{
				if (_hasOneOrMoreSubstitutionGroupInfos == null)
				{
					// Starts as "false"; internal definitions are never scanned and stay false,
					// while other definitions become "true" when any field has a non-empty
					// substitution group.
					_hasOneOrMoreSubstitutionGroupInfos = false.ToString().ToLower();
					if (!IsInternal)
					{
						foreach (EntityDefInfo entityDefInfo in EntityDefsInfo.EntityDefInfos)
						{
							foreach (FieldDefInfo fieldDefInfo in entityDefInfo.Fields)
							{
								if (!fieldDefInfo.SubstitutionGroupInfo.IsEmpty)
								{
									_hasOneOrMoreSubstitutionGroupInfos = true.ToString().ToLower();
								}
							}
						}
					}
				}
				// Parses the stored "true" or "false" string back to a bool.
				return Convert.ToBoolean(_hasOneOrMoreSubstitutionGroupInfos);
			}
		}
		#endregion

		#region "New properties for RWue 3.3"
		[ModelProperty]
		public bool EnableXsdValidation
		{
			get { return _enableXsdValidation; }
			set { _enableXsdValidation = value; }
		}
		/// <summary>
		/// True whenever embedded schemas are stored, even when UseEmbeddedXsd is off and
		/// EmbeddedSchemas returns null.
		/// </summary>
		public bool HasEmbeddedXsd { get { return _embeddedSchema != null; } }
		[ModelProperty]
		public bool UseEmbeddedXsd
		{
			get { return _useEmbeddedXsd; }
			set { _useEmbeddedXsd = value; }
		}
		[ModelProperty]
		public bool CreateChildFields
		{
			get { return _createChildFields; }
			set { _createChildFields = value; }
		}
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool CreateChildFieldsSpecified
		{
			// Written only when false, the non-default value; AutoSelectDependencies and
			// CreateEntitiesForAnonymousComplexTypes use the same inverted check.
			get { return !CreateChildFields;}
			set { }
		}
		[ModelProperty]
		public bool AutoSelectDependencies
		{
			get { return _autoSelectDependencies; }
			set { _autoSelectDependencies = value; }
		}
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool AutoSelectDependenciesSpecified
		{
			get { return !AutoSelectDependencies; }
			set { }
		}
		public  bool CreateEntitiesForAnonymousComplexTypes
		{
			get { return _createEntitiesForAnonymousComplexTypes; }
			set { _createEntitiesForAnonymousComplexTypes = value; }
		}
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool CreateEntitiesForAnonymousComplexTypesSpecified
		{
			get { return !CreateEntitiesForAnonymousComplexTypes; }
			set { }
		}
		[ModelProperty]
		public bool IgnoreReadonlySettings
		{
			get { return _ignoreReadonlySettings; }
			set { _ignoreReadonlySettings = value; }
		}
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool IgnoreReadonlySettingsSpecified
		{
			get { return IgnoreReadonlySettings; }
			set { }
		}
		public EmbeddedXmlSchema[] EmbeddedSchemas
		{
			get 
			{
				// While embedded mode is off, the stored schemas are hidden and a null property is
				// left out of XML serialization, though the field still holds them.
				if (!UseEmbeddedXsd)
				{
					return null;
				}
				return _embeddedSchema; 
			}
			set { _embeddedSchema = value; }
		}

		public bool IsInternal
		{
			get { return _isInternal;}
			set { _isInternal = value; }
		}
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsInternalSpecified
		{
			get { return IsInternal; }
			set { }
		}
		/// <summary>
		/// Marked obsolete as an error, so any code that uses it fails to compile.
		/// </summary>
		[Obsolete("Use the separate properties BindEnumerationFieldsToValueLists and CreateConstraintsForEnumerationFields instead.", true)]
		[XmlIgnore]
		public bool DisableConstraintAndValueListForEnumerations { get;set; }

		[ModelProperty]
		public bool BindEnumerationFieldsToValueLists { get; set; }

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool BindEnumerationFieldsToValueListsSpecified
		{
			// Unlike the other Specified properties, the enumeration settings are written whenever
			// SchemaIsActivated is true, and these two have no setter.
			get { return SchemaIsActivated; }
		}

		[ModelProperty]
		public bool CreateConstraintsForEnumerationFields { get; set; }

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool CreateConstraintsForEnumerationFieldsSpecified
		{
			get { return SchemaIsActivated; }
		}

		#endregion

		#endregion
	}
}
