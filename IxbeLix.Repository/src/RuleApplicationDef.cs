/*
 * Holds the root of a rule application model and carries it between its XML or zipped-XML form and
 * the object graph. Static loaders hand the text to upgrader objects; after deserialization,
 * InitAfterDeSerialize rebuilds the lookups, runs the feature-version upgrade chain, and records
 * the content hash that IsModified compares against. Saving goes the other way: it optionally
 * validates, stamps the latest versions, and then serializes under SerializationLock with a flag
 * that refuses a second concurrent serialization. The instance also keeps a Guid lookup over its
 * defs and a per-Guid table of security permissions, which permission lookups walk up the parent
 * chain. Renames and other refactors are pushed into every child collection through
 * HandleRuleRefactor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Xml;
using System.Data;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;
using IxbeLix.Annotations;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.Upgraders;
using IxbeLix.Repository.Utilities;
using IxbeLix.Repository.ViewsAndControllers;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Security;
using IxbeLix.Shared;
using System.Diagnostics;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The root element of a rule application repository (i.e., a .ruleapp or .ruleappx file).  The rule application defines a complete application's executable rules.  It can include rules that execute against in-memory model objects, rules that execute against
	/// objects read from and persisted to an external database, rules that execute against external Web Services, and (most typically) rules that can interact with any combination of the aforementioned means of access.
	/// Note that the rule application defines all executable rules for all Entities, datasets, etc. defined within it, even if those model objects are independent of one another.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[Category("SGenCustomCategoryAttrib")]
    public class RuleApplicationDef : RuleRepositoryDefBase, INamedGuid, IChild, IParent, IDisposable, IContainsEntities, IContainsDataElements, IContainsEndPoints, IContainsRuleSets, IContainsRuleElements, INameResolver, IContainsContextVersionSettings, IContainsVocabulary, IContainCategories, IContainsUdfs, IContainsDecisions
	{
	    /// <summary>
	    /// Upgrade notes collected while loading. The upgrade chain appends to this list and its
	    /// catch block logs it; callers see it only as a fresh array through UpgraderMessageList.
	    /// </summary>
	    internal List<string> _upgraderMessageList = new List<string>();
		/// <summary>
		/// The version of the feature is the one that allows saving a new file if it is out of date for any reason.
		/// </summary>
		/// <seealso cref="CurrentCompatibilityVersion"/>
		private int _featureVersion = 1;
		/// <summary>
		/// Compatibility version prevents loading of the given file if it is out of date in any way.
		/// </summary>
		/// <seealso cref="CurrentCompatibilityVersion"/>
		private int _compatibilityVersion = CurrentCompatibilityVersion;
		/// <summary>If true, then rules can be set to inactive and will be omitted at runtime.</summary>
		private bool _allowRuleInactivation = true;

		internal const string XHEO_LICENSE_FOLDER_DEFAULT = null;
		/// <summary>
		/// Current compatibility version.  Used to test whether a
		/// <c>RuleApplicationDef</c> can be loaded by this version of the 
		/// product.
		/// </summary>
		/// <seealso cref="CompatibilityVersion"/>
		public static readonly int CurrentCompatibilityVersion = 1;

		/// <summary>
		/// Current version of the IxbeLix feature set.  The version is increased by one
		/// each time a new feature or enhancement is introduced.
		/// </summary>
		/// <seealso cref="FeatureVersion"/>
		public static readonly int CurrentFeatureVersion = 106;

        /// <summary>
        /// Set by a successful Validate to the UTC time of that run. It stays at DateTime.MinValue
        /// until then, which keeps LastValidateDateTimeUtcSpecified false so the attribute is not
        /// written.
        /// </summary>
        private DateTime _lastValidateDateTimeUtc;
        [Obfuscation]
        internal static readonly DateTime LastValidateDateTimeUtcDefault = DateTime.MinValue;

	    /// <summary>
	    /// Paired with its field below; a new instance wraps unbound collection members in an outer
	    /// element unless this is turned off.
	    /// </summary>
	    private const bool IndentUnboundCollectionXmlDefault = true;
	    private bool _indentUnboundCollectionXml = IndentUnboundCollectionXmlDefault;

        /// <summary>
        /// The default is false, so schema synchronization keeps orphaned entities unless a user
        /// opts in. RemoveOrphanedSchemaEntitiesSpecified writes the flag only when it is true.
        /// </summary>
        private const bool _removeOrphanedSchemaEntitiesDefault = false;

        /// <summary>
        /// Stores off whether orphan entities should be removed while synching schemas.
        /// </summary>
        private bool _removeOrphanedSchemaEntities = _removeOrphanedSchemaEntitiesDefault;

        [Obfuscation]
        internal const long RUNAWAY_CYCLE_COUNT_DEFAULT = 100000L;
        /// <summary>
        /// Limit on rule cycles. CheckForValidationErrors rejects zero or negative values, so the
        /// default of 100000 passes and any replacement must also be at least 1.
        /// </summary>
        private long _runawayCycleCount = RUNAWAY_CYCLE_COUNT_DEFAULT;

        /// <summary>
        /// Exposes the upgrade notes as an array copy, so changing the returned array does not
        /// touch the stored list.
        /// </summary>
        public string[] UpgraderMessageList
        {
            get { return _upgraderMessageList.ToArray(); }
            set
            {
                // The setter replaces rather than appends: it clears the list first and then
                // copies every element of the given array in.
                _upgraderMessageList.Clear();
                _upgraderMessageList.AddRange(value);
            }
        }

        /// <summary>
        /// Defaults to true, and EnableXsdValidationOnInternalSchemaSpecified returns the inverse,
        /// so only a false value is written to XML.
        /// </summary>
        private bool _enableXsdValidationOnInternalSchema = true;
        /// <summary>
        /// Each new instance gets a fresh schema Guid; a loaded file overwrites it through the
        /// SchemaGuid attribute, which is always written.
        /// </summary>
        private Guid _schemaGuid = Guid.NewGuid();
        /// <summary>
        /// Both schema revisions start at 1 and are persisted as attributes. Only the public
        /// revision has a Specified property, and that property always returns true.
        /// </summary>
        private int _schemaRevision = 1;
        private int _schemaPublicRevision = 1;

        private const bool EnableXsdValidationOnInternalSchemaDefault = true;

        private const bool AllowXmlRenderOfDupInstancesDefault = false;

        /// <summary>
        /// Starts at RULE_EXECUTION_TIMEOUT_DEFAULT. Validation requires a value above zero.
        /// </summary>
        private int _timeout = RULE_EXECUTION_TIMEOUT_DEFAULT;

        [Obfuscation]
        internal const string RULE_EXECUTION_TIMEOUT_TIMESPAN_DEFAULT = "00:00:30";
        /// <summary>
        /// 30E3 evaluates to 30000 and is cast to int. The trailing note and the TimeSpan string
        /// above both give 30 seconds.
        /// </summary>
        internal const int RULE_EXECUTION_TIMEOUT_DEFAULT = (int)30E3; // 30s

        private RuleApplicationAuthoringSettings _ruleApplicationAuthoringSettings = new RuleApplicationAuthoringSettings();

        private bool _allowXmlRenderOfDupInstances = AllowXmlRenderOfDupInstancesDefault;
		private RuleSetDefBaseCollection _ruleSets;
		private VocabularyDef _vocabulary;

        /// <summary>
        /// long.MinValue marks "no token saved"; SavedDataSessionTokenSpecified stops the attribute
        /// from being written while the field still holds it.
        /// </summary>
        private long _savedDataSessionToken = long.MinValue;
		private RuntimeEngineType _runtimeEngineType;
		private RuntimeErrorHandlingPolicy _runtimeErrorHandlingPolicy;
		private SecurityPermissionCollection _schemaSecurityPermissions;
        private bool _isolatedTestDomain = true;

        internal StringCollection UpgraderWarnings = new StringCollection();

        /// <summary>
        /// Maps each registered def Guid to its def. InitNonPersistedProperties rebuilds it from
        /// scratch, and EnsureItemAddedToLookup and RemoveItemFromLookup keep it current after
        /// edits.
        /// </summary>
        private readonly Dictionary<Guid, RuleRepositoryDefBase> _itemGuidsLookup = new Dictionary<Guid, RuleRepositoryDefBase>();
        /// <summary>
        /// Holds only the permissions set directly on a def, keyed by its Guid.
        /// LookupItemSecurityPermissions combines these along the parent chain when asked.
        /// </summary>
        private readonly Dictionary<Guid, SecurityPermissionCollection> _itemsSecurityLookup = new Dictionary<Guid, SecurityPermissionCollection>();
        private DefCollection<DecisionDef> _decisions;
        private VersionGridSortOrderSettings _versionGridSortOrderSettings;

        /// <summary>
        /// Backing delegates for the four def-change events. They are marked NonSerialized so
        /// binary serialization of the model does not try to carry subscribers.
        /// </summary>
        [NonSerialized]
        private RuleRepositoryDefChangeEventHandler _defRenaming;
        [NonSerialized]
        private RuleRepositoryDefChangeEventHandler _defRenamed;
        [NonSerialized]
        private RuleRepositoryDefChangeEventHandler _defDisplayNameChanged;
        [NonSerialized]
        private RuleRepositoryDefChangeEventHandler _defIncludeInBLChanged;

        /// <summary>
        /// Catalog state for the schema part. It is NonSerialized and XmlIgnore, so it has to be
        /// set again after every load.
        /// </summary>
        [NonSerialized]
        private CatalogState _schemaCatalogState;
        [NonSerialized]
        private CatalogSharingState _schemaCatalogSharingState;
        [NonSerialized]
        private bool _catalogEditState;
        private bool _catalogPartialCheckinAllowed;

        /// <summary>
        /// Caches a true result of IsModified. SetOriginalContentCode is what clears it again.
        /// </summary>
        private bool _isAppModifiedCached;

        #region XML Schema

        /// <summary>
        /// Rule Application XML Schema.
        /// </summary>
        [Obfuscation]
        internal static readonly XmlSchema _schema;

        /// <summary>
		/// Create a <c>XmlSchemaSet</c> that can be used to
		/// validate a Rule Application XML document.
		/// </summary>
		public static XmlSchemaSet GetRuleApplicationXmlSchema()
		{
			// Builds a new set on every call around the shared static schema. The imports of that
			// schema were already resolved in the static constructor, so the set is usable without
			// fetching anything.
			XmlSchemaSet ret = new XmlSchemaSet();
			ret.Add(_schema);
			return ret;
		}

		private static string _serialNumber;

        /// <summary>
        /// Runs once per AppDomain before first use. It reads three embedded XSD resources and
        /// links them by hand, because embedded schemas cannot resolve their imports on their own.
        /// Any missing resource or broken import fails type initialization, and every later use of
        /// the class then fails with it.
        /// </summary>
        static RuleApplicationDef()
        {
            // load xsd
            using (Stream stream = Utility.GetResourceStreamByName("Resources.RuleApplicationDefGlobalElements.xsd"))
            {
                // The global-elements schema becomes the shared _schema. Its first include is then
                // assumed to be the import that needs the def-base schema.
                _schema = System.Xml.Schema.XmlSchema.Read(stream, null);
            }
            XmlSchema defBaseSchema;
            // This schema holds the definitions that the global-elements schema imports. It needs
            // its own import of the Guid type schema wired up further down.
            using (Stream stream = Utility.GetResourceStreamByName("Resources.RuleApplicationDef.xsd"))
            {
                defBaseSchema = System.Xml.Schema.XmlSchema.Read(stream, null);
            }
            // embedded resources can only directly reference things local in same namespace, so we need to manually validate an import statement here to pull in the external namespace
            ((XmlSchemaImport)_schema.Includes[0]).Schema = defBaseSchema;

            // Loads the shared Guid simple-type schema, which is then attached to the def-base
            // schema's import for that namespace.
            XmlSchema guidSchema;
            using (Stream stream = Utility.GetResourceStreamByName("Resources.GuidSimpleType.xsd"))
            {
                guidSchema = System.Xml.Schema.XmlSchema.Read(stream, null);
            }
            // embedded resources can only directly reference things local in same namespace, so we need to search all imports to find our common
            var foundImport = false;
            // The foreach casts each include to XmlSchemaImport, so every include of the def-base
            // schema must be an import. Only the first import whose namespace equals the Guid
            // schema's target namespace gets wired.
            foreach (XmlSchemaImport import in defBaseSchema.Includes)
            {
                if (import.Namespace != guidSchema.TargetNamespace)
                    continue;
                foundImport = true;
                import.Schema = guidSchema;
                break;
            }
            // If no import matched, the def-base schema could never resolve the Guid type. The
            // exception names the expected namespace and how many includes were searched.
            if (foundImport == false)
            {
                throw new RuleException(string.Format("RuleApplicationDef.xsd was expected to have an imports reference to '{0}' but did not, of {1} imports.", guidSchema.TargetNamespace, defBaseSchema.Includes.Count));
            }
        }

		#endregion

        #region Constructors

        /// <summary>
        /// Constructs a new <c>RuleApplicationDef</c>
        /// </summary>
        public RuleApplicationDef() : this(null) { }

        /// <summary>
        /// Constructs a new <c>RuleApplicationDef</c>
        /// </summary>
        public RuleApplicationDef(string name)
        {
            // Every public construction path ends here, so a new instance starts with rebuilt
            // lookups and the current feature version.
            Init(name);
        }
        /// <summary>
        /// This constructor is only available to and called via static functions in this class
        /// </summary>
		internal RuleApplicationDef(bool resetLicenseCache) {
            Init(null);
        }

        #endregion

        public RuntimeEngineType RuntimeEngine
        {
            get { return _runtimeEngineType; }
            set { _runtimeEngineType = value; }
        }

        public override int GetContentCode()
        {
            return base.GetContentCode();
        }

        #region Def change events

        public event RuleRepositoryDefChangeEventHandler DefRenaming
        {
            add { _defRenaming += value; }
            remove { _defRenaming -= value; }
        }

        public event RuleRepositoryDefChangeEventHandler DefRenamed
        {
            add { _defRenamed += value; }
            remove { _defRenamed -= value; }
        }

        public event RuleRepositoryDefChangeEventHandler DefDisplayNameChanged
        {
            add { _defDisplayNameChanged += value; }
            remove { _defDisplayNameChanged -= value; }
        }

        public event RuleRepositoryDefChangeEventHandler DefIncludeInBusinessLanguageChanged
        {
            add { _defIncludeInBLChanged += value; }
            remove { _defIncludeInBLChanged -= value; }
        }

        /// <summary>
        /// Subscribers are notified before the refactor. A cancelled rename, a rename of the
        /// application itself, and renames raised during serialization, skip the refactor.
        /// </summary>
        internal void OnDefRenaming(RuleRepositoryDefRenameEventArgs e, DefNameRefactorEventArgs refactorArgs)
        {
            // Handlers run before any refactoring, so a subscriber can set Cancel and stop the
            // whole propagation.
            _defRenaming?.Invoke(this, e);
            // A cancelled rename changes nothing. A rename of the application itself has no
            // references inside the model to rewrite.
            if (e.Cancel || e.Def is RuleApplicationDef)
                return;
            // Renames raised while the model is being serialized or deserialized are ignored, so
            // loading does not start rewriting references.
            if (SerializeInProgress)
                return;
            try
            {
                // References to the old name are rewritten everywhere first, in the order given by
                // HandleRuleRefactor; category assignments are handled after that.
                HandleRuleRefactor(refactorArgs);
                // A category rename also replaces the old category name, in place, in the
                // AssignedCategories of every rule that GetRulesMatchingCategory returns for that
                // category.
                if (e.Def is CategoryDef)
                    foreach (RuleRepositoryDefBase def in GetRulesMatchingCategory((CategoryDef)e.Def))
                        def.AssignedCategories[def.AssignedCategories.IndexOf(e.OldName)] = e.NewName;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a RuleException. Its message carries the original
                // message and exception type name.
                throw new RuleException("An exception occurred while propagating a def name change: " + ex.Message + " (" + ex.GetType().Name + ")", ex.InnerException);
            }
        }

        internal virtual void OnDefRenamed(RuleRepositoryDefRenameEventArgs e)
        {
            _defRenamed?.Invoke(this, e);
        }

        internal virtual void OnDefDisplayNameChanged(RuleRepositoryDefChangeEventArgs e)
        {
            _defDisplayNameChanged?.Invoke(this, e);
        }

        internal virtual void OnDefIncludeInBusinessLanguageChanged(RuleRepositoryDefChangeEventArgs e)
        {
            _defIncludeInBLChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Fans one refactor request out to the children in a fixed order: entities, decisions,
        /// rule sets, vocabulary, then data elements and UDF libraries.
        /// </summary>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // No refactoring is done while serialization is in progress, the same guard
            // OnDefRenaming uses.
            if (SerializeInProgress)
                return;
            foreach (EntityDef entity in Entities)
                entity.HandleRuleRefactor(e);
            foreach (DecisionDef decision in Decisions)
                decision.HandleRuleRefactor(e);
            foreach (RuleSetDefBase ruleSet in RuleSets)
                ruleSet.HandleRuleRefactor(e);
            // The vocabulary is only touched when the catalog state is not read-only, so a
            // read-only catalog copy is left unchanged.
            if (!CatalogStateExtensions.IsReadOnly(CatalogState))
                Vocabulary?.HandleRuleRefactor(e);
            // The two collect-invalid-names refactors stop here. Data elements and UDF libraries
            // never see them, so names that occur only there are not collected.
            if (e.RefactorType == RuleRefactorType.CollectInvalidFunctionNames || e.RefactorType == RuleRefactorType.CollectInvalidTemplateNames)
                return;
            foreach (DataElementDef dataElement in DataElements)
                dataElement.HandleRuleRefactor(e);
            foreach (UdfLibraryDef udfLibrary in UdfLibraries)
                udfLibrary.HandleRuleRefactor(e);
        }

        #endregion

        [XmlAttribute]
        public Guid SchemaGuid
        {
            get { return _schemaGuid; }
            set { _schemaGuid = value; }
        }

		/// <summary>
		/// Always true, so XmlSerializer always writes SchemaGuid; the setter ignores whatever the
		/// serializer passes.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool SchemaGuidSpecified {
			get { return true; }
			set { ;}
		}

        [XmlAttribute]
        public int SchemaRevision
        {
            get { return _schemaRevision; }
            set { _schemaRevision = value; }
        }

        [XmlAttribute]
        public int SchemaPublicRevision
        {
            get { return _schemaPublicRevision; }
            set { _schemaPublicRevision = value; }
        }

		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool SchemaPublicRevisionSpecified {
			get { return true; }
			set { ;}
		}

		/// <summary>
		/// Tells us whether the schema content state object is checked out.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CatalogState SchemaCatalogState
        {
            get { return _schemaCatalogState; }
            set { _schemaCatalogState = value; }
        }

		/// <summary>
		/// Tells us whether the schema content state object is private or public.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CatalogSharingState SchemaCatalogSharingState
        {
            get { return _schemaCatalogSharingState; }
            set { _schemaCatalogSharingState = value; }
        }

		/// <summary>
		/// tells us whether the rule app content state object is checked out.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool CatalogEditState
		{
			get { return _catalogEditState; }
			set { _catalogEditState = value; }
		}

        [Obfuscation]
		[XmlIgnore]
        internal virtual bool CatalogPartialCheckinAllowed
        {
            get { return _catalogPartialCheckinAllowed; }
            set { _catalogPartialCheckinAllowed = value; }
        }

        /// <summary>
        /// Rule app version that originally saved this file.
        /// </summary>
        private int _loadedFeatureVersion;

        /// <summary>
        /// Captured in InitAfterDeSerialize before the upgrade chain resets FeatureVersion. It
        /// therefore still reports the version of the file as it was read, for example 35 even
        /// after the upgrade has set FeatureVersion to 106.
        /// </summary>
        [XmlIgnore]
        public int LoadedFeatureVersion => this._loadedFeatureVersion;

        /// <summary>
        /// Never null: an application without rule elements gives an empty array.
        /// </summary>
        [NotNull]
        public RuleElementDef[] GetAllRuleElements()
	    {
		    List<RuleElementDef> rules = new List<RuleElementDef>();
		    // Walks the collection returned by RuleElements, which GetChildCollection resolves to
		    // the rule sets, and flattens the nested rule elements into one list.
		    EntityDef.GetAllRuleElementsRecurse(RuleElements, rules);
		    return rules.ToArray();
	    }

	    public RuleSetDef GetRuleSet(string ruleSetName)
	    {
		    // Matches names by ordinal comparison, so "Calc" and "calc" differ. It returns the
		    // first match in the depth-first order of GetAllRuleSets, or null when none matches.
		    return GetAllRuleSets().FirstOrDefault(ruleSet => string.Equals(ruleSet.Name, ruleSetName, StringComparison.Ordinal));
	    }

        [ModelProperty]
        public RuleApplicationAuthoringSettings AuthoringSettings
        {
            get { return _ruleApplicationAuthoringSettings; }
            set { _ruleApplicationAuthoringSettings = value; }
        }

        /// <summary>
        /// Persisted only when false, through EnableXsdValidationOnInternalSchemaSpecified; a file
        /// without the element loads with the default of true.
        /// </summary>
        [ModelProperty]
        public bool EnableXsdValidationOnInternalSchema
        {
            get { return _enableXsdValidationOnInternalSchema; }
            set { _enableXsdValidationOnInternalSchema = value; }
        }

        /// <summary>
        /// Returns the inverse of the value so that only the non-default false is written. The
        /// empty setter lets XmlSerializer assign without effect.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EnableXsdValidationOnInternalSchemaSpecified
        {
            get { return !EnableXsdValidationOnInternalSchema; }
            set { ;}
        }

	    /// <summary>
	    /// Defaults to false. The Specified property below mirrors the value, so the element is
	    /// written only when it is true.
	    /// </summary>
	    [ModelProperty]
		public bool AllowGetXmlWithDupInstancesOnInternalSchema
		{
			get { return _allowXmlRenderOfDupInstances; }
			set { _allowXmlRenderOfDupInstances = value; }
		}
		/// <summary>
		/// Writes the setting only when it is true, which matches its default of false.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AllowGetXmlWithDupInstancesOnInternalSchemaSpecified {
			get { return AllowGetXmlWithDupInstancesOnInternalSchema; }
			set { ;}
		}
		[ModelProperty]
        [Description("Gets or sets whether to indent Entity collection members with an outer XML element when writing XML.")]
		public bool IndentUnboundCollectionXml
		{
			get { return _indentUnboundCollectionXml; }
			set { _indentUnboundCollectionXml = value; }
		}
	    
	
		[ModelProperty]
		public bool AllowRuleInactivation {
			get { return _allowRuleInactivation; }
			set { _allowRuleInactivation = value; }
		}

		/// <summary>
		/// Kept as an entry in the reserved attribute group rather than in a field. No entry means
		/// true.
		/// </summary>
		[XmlIgnore]
		public bool ShowDecisionTableConditionListExpressions
		{
			get
			{
				// A missing key gives null here. That is the normal state, because the setter
				// removes the key whenever the value is true.
				string s = Attributes[ReservedIxbeLixAttributeGroupKey]["ShowDecisionTableConditionListExpressions"];
				if (s == null) {
					return true;
				}
				bool val;
				// An unparsable stored value also reads as true. For example "False" gives false,
				// while "no" fails TryParse and gives true.
				return !(bool.TryParse(s, out val)) || val;
			}
			set
			{
				// Storing true removes the key, so only the false case leaves a trace in the
				// attributes.
				if (value) {
					Attributes[ReservedIxbeLixAttributeGroupKey].Remove("ShowDecisionTableConditionListExpressions");
				} else {
					Attributes[ReservedIxbeLixAttributeGroupKey]["ShowDecisionTableConditionListExpressions"] = false.ToString();
				}
			}
		}

		/// <summary>
		/// The setter raises PropertyChanged only when the value actually changes; assigning the
		/// same value is silent.
		/// </summary>
		private bool _useRuleVersions = false;
		[ModelProperty]
		public bool UseRuleVersions
		{
			get { return _useRuleVersions; }
			set
			{
				// Returns early on an unchanged value, so listeners never get a redundant
				// UseRuleVersions notification.
				if (value == _useRuleVersions)
					return;
				_useRuleVersions = value;
				OnPropertyChanged("UseRuleVersions");
			}
		}

		private bool _useVersionCreationDates = false;
		[ModelProperty]
		public bool UseVersionCreationDates
		{
			get { return _useVersionCreationDates; }
			set { _useVersionCreationDates = value; }
		}

		private bool _hasContextVersionSettings;
		public bool HasContextVersionSettings
		{
			get { return _hasContextVersionSettings; }
			set { _hasContextVersionSettings = value; }
		}

		/// <summary>
		/// The expression used to pick the effective date of rule versions. Null or empty storage
		/// reads as the formula text Today().
		/// </summary>
		[ModelProperty]
		public string VersionEffectiveDateFieldName
		{
			get
			{
				// A non-empty value is stored in invariant-culture form by the setter and turned
				// back into culture form here.
				if (!string.IsNullOrEmpty(_versionEffectiveDateFieldName)) {
					return GetStringFromInvariantCulture(_versionEffectiveDateFieldName);
				} else {
					return "Today()";
				}
			}
			set { _versionEffectiveDateFieldName = SetStringToInvariantCulture(value); }
		}

		/// <summary>
		/// Because the getter returns Today() for an unset value, an explicit "Today()" and an
		/// unset field look the same. Neither one is written to XML.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionEffectiveDateFieldNameSpecified
		{
			// The Specified property has no setter, so it only controls writing; on read, a
			// missing element leaves the field null and the getter falls back to Today().
			get { return VersionEffectiveDateFieldName != "Today()"; }
		}

		/// <summary>
		/// Same fallback and invariant-culture round trip as VersionEffectiveDateFieldName, but for
		/// the version creation date. Validation checks it only when UseVersionCreationDates is
		/// set.
		/// </summary>
		[ModelProperty]
		public string VersionCreatedDateFieldName
		{
			get
			{
				if (!string.IsNullOrEmpty(_versionCreatedDateFieldName)) {
					return GetStringFromInvariantCulture(_versionCreatedDateFieldName);
				} else {
					return "Today()";
				}
			}
			set { _versionCreatedDateFieldName = SetStringToInvariantCulture(value); }
		}

		/// <summary>
		/// An unset creation-date expression and an explicit "Today()" are both left out of the
		/// XML.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionCreatedDateFieldNameSpecified
		{
            get { return VersionCreatedDateFieldName != "Today()"; }
		}

		private string _versionEffectiveDateFieldName;
		private string _versionCreatedDateFieldName;

		/// <summary>
		/// Gets or sets sort order ixbeLix Studio's versions gird.
		/// </summary>
		[XmlIgnore]
		public VersionGridSortOrderSettings VersionGridSortOrderSettings {
			// Created on first read, so callers never get null. AttributesSpecified reads it too,
			// so any access through that property also creates it.
			get { return _versionGridSortOrderSettings ?? (_versionGridSortOrderSettings = new VersionGridSortOrderSettings()); }
			set { _versionGridSortOrderSettings = value; }
		}

		/// <summary>
		/// Must be greater than zero to pass CheckForValidationErrors.
		/// </summary>
		[ModelProperty]
        public long RunawayCycleCount
		{
            get { return _runawayCycleCount; }
            set { _runawayCycleCount = value; }
		}

	    /// <summary>
	    /// Must be greater than zero to pass CheckForValidationErrors; it starts at the 30000
	    /// default.
	    /// </summary>
	    [ModelProperty]
		public int Timeout
		{
		    get { return _timeout; }
		    set { _timeout = value; }
		}

        /// <summary>
        /// Determines the degree of penalty that accompanies encountering an error when executing a rule that has encountered an error.
        /// </summary>
        [ModelProperty]
        public RuntimeErrorHandlingPolicy RuntimeErrorHandlingPolicy {
            get { return _runtimeErrorHandlingPolicy; }
            set { _runtimeErrorHandlingPolicy = value; }
        }

		/// <summary>
		/// Always false, so XmlSerializer never writes an AllowImplicitCasting member.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AllowImplicitCastingSpecified {
			get { return false; }
			set { ;}
		}

        [ModelProperty]
        public bool RemoveOrphanedSchemaEntities {
            get => _removeOrphanedSchemaEntities;
            set => _removeOrphanedSchemaEntities = value;
        }

        /// <summary>
        /// Writes the flag only when it is true, the opposite of its false default.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool RemoveOrphanedSchemaEntitiesSpecified {
            get => this._removeOrphanedSchemaEntities;
            set { }
        }

        [XmlAttribute]
        public long SavedDataSessionToken {
            get { return _savedDataSessionToken; }
            set { _savedDataSessionToken = value; }
        }

		/// <summary>
		/// No setter: the token is written only once it differs from the long.MinValue sentinel.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SavedDataSessionTokenSpecified
        {
            get { return _savedDataSessionToken != long.MinValue; }
        }

        /// <summary>
        /// The copy is produced by an upgrader-based load of this instance, so it goes through the
        /// same initialization as a loaded application rather than a member-by-member clone.
        /// </summary>
        public override RuleRepositoryDefBase Copy() {
            return new CopyDefUpgrader(this).Load();
        }

		private EntityDefCollection _entities;
		/// <summary>
		/// Created lazily with this application as owner. The setter re-points the collection's
		/// parent at this instance, and a null assignment is reset to an empty collection on the
		/// next read.
		/// </summary>
		public EntityDefCollection Entities
		{
			get { return _entities ?? (_entities = new EntityDefCollection(this)); }
			set
			{
				_entities = value;
				if (null != _entities) _entities._itemParent = this;
			}
		}

        /// <summary>
        /// Returns true if any rule elements have inline language rules authored on them
        /// </summary>
        public bool HasLangaugeRules
        {
            // Searches two places: the inline rules of independent rule sets first, then each
            // entity's own HasLanguageRules flag.
            get
            {
                // The visitor is set to independent rule sets only; every entity-, field-,
                // collection- and complex-level rule set is skipped here and left to the entity
                // loop below.
                var ruleVisitor =
                new RuleVisitor(this, includeEntityRuleSets: false, includeFieldRuleSets: false,
                    includeCollectionRuleSets: false, includeComplexRuleSets: false, includeIndependentRuleSets: true,  includeExplicit: true, includeAuto: true,
                    excludeInactive: false, excludeEntityChildFields: true);
                var found = false;
                // The callback returns false on the first LanguageRuleDef and true otherwise, and
                // the found flag records whether a hit occurred.
                ruleVisitor.Visit(rule =>
                {
                    if (rule is LanguageRuleDef)
                    {
                        found = true;
                        return false;
                    }
                    return true;
                });
                // A hit among the independent rule sets skips the entity scan.
                if (found)
                    return found;
                // Stops at the first entity that reports language rules; an application with no
                // entities returns false here.
                for (var i = 0; i < Entities.Count; i++)
                {
                    if (!Entities[i].HasLanguageRules)
                        continue;
                    found = true;
                    break;
                }
                return found;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore] [CanBeNull]
        public RuleElementDefCollection RuleElements
        {
            // Resolves through GetChildCollection, which maps RuleElementDef to the rule sets
            // collection. The setter always throws, so XmlSerializer never fills this property.
            get { return (RuleElementDefCollection)GetChildCollection(typeof(RuleElementDef)); } set { throw new NotSupportedException(); }
        }
	    /// <summary>
	    /// Returns only RuleSetDef items: folders are flattened away and their contents added in
	    /// order.
	    /// </summary>
	    public RuleSetDef[] GetAllRuleSets() {
			List<RuleSetDef> ruleSetList = new List<RuleSetDef>();
			GetRuleSetsRecurse(ruleSetList, RuleSets);
			return ruleSetList.ToArray();
		}
		/// <summary>
		/// Depth-first: a folder's rule sets are added where the folder stands. For example [A,
		/// Folder(B, C), D] gives A, B, C, D.
		/// </summary>
		private void GetRuleSetsRecurse(IList ruleSetList, RuleSetDefBaseCollection collection) {
			for (int i = 0; i < collection.Count; i++) {
				if (collection[i] is RuleSetDef) {
					ruleSetList.Add(collection[i]);
				}
				else if (collection[i] is RuleSetFolderDef) {
					GetRuleSetsRecurse(ruleSetList, ((RuleSetFolderDef)collection[i]).RuleSets);
				}
				else {
					throw new RuleException("Unsupported rule set structure type '" + ruleSetList[i].GetType().FullName + "'");
				}
			}
		}

		/// <summary>
		/// Lazily created with this application as owner. An assigned collection has its parent set
		/// to this instance.
		/// </summary>
		public RuleSetDefBaseCollection RuleSets {
			get { return _ruleSets ?? (_ruleSets = new RuleSetDefBaseCollection(this)); }
			set {
				_ruleSets = value;
				if (null != _ruleSets)
					_ruleSets._itemParent = this;
			}
		}

		/// <summary>
		/// Rule sets are written only when at least one exists, so an empty collection produces no
		/// element.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool RuleSetsSpecified {
            get { return _ruleSets != null && _ruleSets.Count > 0; }
            set { ;}
		}

		/// <summary>
		/// Marked obsolete as an error, so new code cannot compile against it, and both accessors
		/// throw at run time.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore][Obsolete("Deprecated", true)]
        public EntityRootDef EntitiesRoot
        {
            get { 
                throw new NotSupportedException();
            }
            set 
			{ 
                throw new NotSupportedException();
            }
        }

		private DataElementsRootDef _dataItemsRoot;

		/// <summary>
        /// Container for all data items to share across business logic in a rule application.  Testable node.  Contains <see cref="ListDef"/>, <see cref="SqlQueryDef"/>, <see cref="DataFolderDef"/>.
		/// </summary>
        [XmlIgnore][Obsolete("deprecated")]
		[EditorBrowsable(EditorBrowsableState.Never)]
        public DataElementsRootDef DataElementsRoot {
			// Lazily created; the setter also parents the assigned root to this application, so
			// assigning null throws when SetParent is called on it.
			get { return _dataItemsRoot ?? (_dataItemsRoot = new DataElementsRootDef(this)); }
			set { _dataItemsRoot = value; _dataItemsRoot.SetParent(this);  }
		}

		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool DataElementsRootSpecified {
			// The root is written only when it exists and reports base information to persist.
			get { return _dataItemsRoot != null && _dataItemsRoot.HasBaseInfoToPersist; }
			set { ;}
		}

		private EndPointsRootDef _endPointsRoot;

		/// <summary>
		/// Container for all EndPoints.  Testable node.  Can contain <see cref="AssemblyDef"/>, <see cref="WebServiceDef"/>, <see cref="XmlSchemaDef"/>.
		/// </summary>
        public EndPointsRootDef EndPointsRoot {
			// Lazily created and parented like DataElementsRoot; a null assignment throws because
			// SetParent is called on the value.
			get { return _endPointsRoot ?? (_endPointsRoot = new EndPointsRootDef(this)); }
			set { _endPointsRoot = value; _endPointsRoot.SetParent(this);  }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool EndPointsRootSpecified {
			// Written only when the root has been created and has base information to persist.
			get { return _endPointsRoot != null && _endPointsRoot.HasBaseInfoToPersist; }
			set { ;}
		}

        private SchemasRootDef _schemasRoot;

        /// <summary>
        /// Container for all Schemas.
        /// </summary>
        public SchemasRootDef SchemasRoot {
            // Lazily created and parented like the other roots.
            get { return _schemasRoot ?? (_schemasRoot = new SchemasRootDef(this)); }
            set { _schemasRoot = value; _schemasRoot.SetParent(this); }
        }

        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SchemasRootSpecified {
            // Like the other root containers, written only when created and holding base
            // information.
            get { return _schemasRoot != null && _schemasRoot.HasBaseInfoToPersist; }
            set { ;}
        }

		private DataElementDefCollection _dataElements;
		/// <summary>
		/// Lazily created with this application as owner; assigning a collection re-points its
		/// parent.
		/// </summary>
		public DataElementDefCollection DataElements {
			get { return _dataElements ?? (_dataElements = new DataElementDefCollection(this)); }
			set {
				_dataElements = value;
				if (null != _dataElements)
					_dataElements._itemParent = this;
			}
		}

		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool DataElementsSpecified {
            // Data elements are written only when the collection exists and is not empty.
            get { return _dataElements != null && _dataElements.Count > 0; }
            set { ;}
		}

		/// <summary>
		/// Volatile so that the unlocked fast-path read in EndPoints sees a true written under the
		/// lock by another thread.
		/// </summary>
		[NonSerialized]
		private volatile bool _allXmlSchemaDefsParented;

		private EndPointDefCollection _endPoints;
		/// <summary>
		/// Besides lazy creation, the getter makes sure each endpoint has a parent the first time
		/// the collection is read.
		/// </summary>
		public EndPointDefCollection EndPoints
		{
			get
			{
				// Creating the collection here, outside the lock, means two threads can race on
				// the first creation.
				if (_endPoints == null)
					_endPoints = new EndPointDefCollection(this);

				// Fast path: once the parenting pass has run, reads skip the lock entirely.
				if (_allXmlSchemaDefsParented) {
					return _endPoints;
				}
				// Double-checked locking on the collection itself: the flag is tested again inside
				// the lock, so only one thread runs the parenting loop.
				lock (_endPoints) {
					if (_allXmlSchemaDefsParented) {
						return _endPoints;
					}
					// Only endpoints that have no parent are given this application as parent;
					// ones that already have a parent keep it.
					for (var i = 0; i < _endPoints.Count; i++) {
						if (null == _endPoints[i].Parent)
							_endPoints[i].SetParent(this);
					}
					// Set after the loop completes, so a thread that sees true also sees the
					// parent assignments.
					_allXmlSchemaDefsParented = true;
				}
				return _endPoints;
			}
			set
			{
				_endPoints = value;
				if (null != _endPoints)
					_endPoints._itemParent = this;
			}
		}
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool EndPointsSpecified {
            // Endpoints are written only when present.
            get { return _endPoints != null && _endPoints.Count > 0; }
            set { ;}
		}

		private RuleSetRootDef _ruleSetsRoot;
		/// <summary>
		/// Container for all RuleSets in the application.  Testable node.  Can contain <see cref="RuleSetDef"/>, <see cref="RuleSetFolderDef"/>
		/// </summary>
		[XmlIgnore]
		[Obsolete("Deprecated, instead use methods on RuleApplicationDef, FieldDef or EntityDef as appropriate")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RuleSetRootDef RuleSetsRoot
        {
            // Lazily created; the setter parents the assigned root and throws on null.
            get { return _ruleSetsRoot ?? (_ruleSetsRoot = new RuleSetRootDef(this)); }
            set {
                _ruleSetsRoot = value;
                _ruleSetsRoot.SetParent(this);
            }
        }
        private CategoryDefCollection _categories;
		/// <summary>
		/// Lazily created with this application as owner; an assigned collection has its parent
		/// re-pointed here.
		/// </summary>
		public CategoryDefCollection Categories
		{
			get { return _categories ?? (_categories = new CategoryDefCollection(this)); }
			set {
				_categories = value;
				if (null != _categories)
					_categories._itemParent = this;
			}
		}
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool CategoriesSpecified {
            // Categories are written only when at least one exists.
            get { return _categories != null && _categories.Count > 0; }
            set { ;}
		}

		/// <summary>
		/// NoInlining keeps this method as its own stack frame, so Assembly.GetCallingAssembly
		/// reports the assembly of the code that called LoadXml and not the one this call was
		/// inlined into.
		/// </summary>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static RuleApplicationDef LoadXml(string xml)
		{
			// The upgrader deserializes the XML and returns the loaded application; the calling
			// assembly is passed along with the text.
			return new LoadXmlUpgrader(xml, Assembly.GetCallingAssembly()).Load();
		}

        /// <summary>
        /// This is intentionally a separate overload as we should add the ability to set datetime module variables in the future so we can create rule apps of different times in the past but with the same code checksum
        /// </summary>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		internal static RuleApplicationDef LoadXml(string xml, DateTime lastValidateDateTime)
		{
			// Builds the upgrader from the XML alone; the date argument is not passed on.
			return new LoadXmlUpgrader(xml).Load();
		}

		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public static RuleApplicationDef Load(Stream stream)
		{
			// Load entry point for a stream; the work is done by the stream-based upgrader.
			return new LoadStreamUpgrader(stream).Load();
		}

		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public static RuleApplicationDef Load(XmlReader reader)
		{
		    return new LoadReaderUpgrader(reader).Load();
		}

		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static RuleApplicationDef Load(string filename)
		{
            // NoInlining on this method makes GetCallingAssembly name the real caller, as with
            // LoadXml.
            return new LoadFileUpgrader(filename, Assembly.GetCallingAssembly()).Load();
		}

	    [Obfuscation]
		internal static RuleApplicationDef Load(string filename, bool resetLicenseCache) {
			var unused = new RuleApplicationDef(resetLicenseCache);
			return RuleApplicationDef.Load(filename);
		}

		#region functions called by constructors

		/// <summary>
		/// A null name leaves the Name property unset. The Name getter then reports
		/// "NewApplication".
		/// </summary>
		private void Init(string name) {
			if (name != null)
				Name = name;

			InitNonPersistedProperties();
			 
			// Assigned after InitNonPersistedProperties, and even when the name is null, so the
			// base name always ends up equal to the constructor argument.
			base.Name = name;
			// A new application starts at the current feature version, so it does not go through
			// the upgrade chain that loaded files pass through.
			FeatureVersion = CurrentFeatureVersion;
		    RepositoryAssemblyFileVersion = Global.AssemblyFileVersion;
		}

		#endregion

		public int FeatureVersion {
			get { return _featureVersion; }
			set { _featureVersion = value; }
		}
		public int CompatibilityVersion {
			get { return _compatibilityVersion; }
			set { _compatibilityVersion = value; }
		}
	    /// <summary>
	    /// Confirms that the XML root element is named after this class and extracts the
	    /// FeatureVersion value without deserializing the whole model.
	    /// </summary>
	    internal static bool IsRuleApplicationDef(string xml, out int featureVersion)
	    {
		    // -1 is what callers get when the root is of another type and false is returned.
		    featureVersion = -1;
			XmlReader reader = XmlReader.Create(new StringReader(xml));
			reader.MoveToContent();
			// The name check is on the local name only, so the namespace of the root element does
			// not matter.
			if (reader.LocalName != typeof(RuleApplicationDef).Name) {
				return false;
			}
			// Scans forward in document order and takes the first element named FeatureVersion at
			// any depth.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.Element && string.Equals(reader.LocalName, "FeatureVersion", StringComparison.Ordinal)) {
					reader.Read();
					// The node after the start tag is expected to be its text. Convert.ToInt32
					// throws on text that is not a whole number.
					featureVersion = Convert.ToInt32(reader.Value);
					return true;
				}
			}
			// When the root matches but no FeatureVersion element exists, the full XML is written
			// to the temp capture folder and logged before the exception, so the failing input can
			// be inspected.
			string tempFilePath = TempStore.GetTempPath(TempStore.TempFileCategory.RuleAppDefCapture);
			string tempFileName = typeof(RuleApplicationDef).Assembly.GetName().Name + "-MissingFeatureVersion.xml";
			string fullFilePath = Path.Combine(tempFilePath, tempFileName);
			File.WriteAllText(fullFilePath, xml);
			Global.Log.LogWarning(new RuleApplicationDef(),
				"Could not find FeatureVersion element in RuleApplicationDef: recorded xml file to: " + fullFilePath);
			// A missing FeatureVersion is an error rather than a false result, because the root
			// already identified the document as a rule application.
			throw new RuleException("Could not find FeatureVersion element in RuleApplicationDef");
	    }

        /// <summary>
        /// Set the RuleApplicationDef state to the latest default value and support versions.
        /// </summary>
        internal void SetVersionToLatest() {
			// Saving always stamps both versions to the current ones. A file saved by this code
			// therefore needs no upgrade on its next load.
			CompatibilityVersion = RuleApplicationDef.CurrentCompatibilityVersion;
			FeatureVersion = RuleApplicationDef.CurrentFeatureVersion;
        }

        #region Validation

        [TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public RuleApplicationValidationErrorCollection Validate(bool useOriginalContentCode) {
			// Starts from the general rule application validation errors.
			RuleApplicationValidationErrorCollection retErrorCollection = new RuleApplicationValidationErrorCollection(RuleAppValidation.ValidateRuleApp(this));
			// A build for another target platform than the engine reports the features that platform does not support.
			if (AuthoringSettings.TargetPlatform != Platforms.TargetPlatform.IxbeLix)
				retErrorCollection.AddRange(new RuleApplicationValidationErrorCollection(Infos.Builders.BuildEngine.BuildRuleApplicationInfo(this, Infos.Builders.BuildEngine.GetPlatformValidation(this, true))
					.Errors.Where(error => error.IsUnsupportedFeatureError).Select(error => error.ToCompileError())));
			// Any error returns at once without stamping the validation time or content code, so
			// LastValidateContentCode keeps describing the last clean validation.
			if (retErrorCollection.Count > 0)
				return retErrorCollection;
			// The local time is converted to UTC, so the stored value matches the Utc in its
			// property name.
			_lastValidateDateTimeUtc = DateTime.Now.ToUniversalTime();
            // Passing true records the hash taken at load or last save instead of the current one,
            // so a validation of a copy can be tied back to the saved content.
            _lastValidateContentCode = useOriginalContentCode ? OriginalContentCode : GetContentCode();
			return retErrorCollection;
		}

        [TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
        public RuleApplicationValidationErrorCollection Validate() {
            return Validate(false);
		}

		[XmlAttribute]
		public int LastValidateContentCode {
			get { return _lastValidateContentCode; }
			set { _lastValidateContentCode = value; }
		}

        /// <summary>
        /// Adds application-level checks to whatever the base class reports; errors are appended
        /// and never thrown.
        /// </summary>
        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);
            RepositoryValidation.CheckFor_InvalidName(this, true, Name, false, errors);
            // A count of 0 or below fails; 1 passes.
            if (RunawayCycleCount <= 0L)
                errors.Add(RepositoryValidationErrors.RunawayCycleCountMustBeGreaterThanZero(this));
            if (Timeout <= 0)
                errors.Add(RepositoryValidationErrors.TimeoutMustBeGreaterThanZero(this));
            // The two date-expression checks apply only when rule versions are turned on.
            if (!UseRuleVersions)
                return;
            // The getter turns null or empty into Today(), so an unset expression passes this
            // check.
            if (string.IsNullOrWhiteSpace(VersionEffectiveDateFieldName))
                errors.Add(RepositoryValidationErrors.RuleAppVersionEffectiveDateExpressionIsRequired(this));
            // The creation-date expression is required only when both rule versions and version
            // creation dates are turned on.
            if (UseVersionCreationDates && string.IsNullOrWhiteSpace(VersionCreatedDateFieldName))
                errors.Add(RepositoryValidationErrors.RuleAppVersionCreatedDateExpressionIsRequired(this));
        }
		#endregion Validation

		/// <summary>
		/// Get all the endpoints in the rule application that represent schema endpoints.
		/// </summary>
		/// <returns></returns>
		public ISchemaEndPoint[] GetSchemaEndPoints() {
			// Keeps only endpoints that are schema endpoints and whose schema is activated, in
			// collection order.
			List<ISchemaEndPoint> ret = new List<ISchemaEndPoint>();
			foreach (EndPointDef ep in EndPoints) {
				ISchemaEndPoint sep = ep as ISchemaEndPoint;
				if (null == sep)
					continue;
				// A schema endpoint whose schema is not activated is left out, so schema sync and
				// upgrades skip it.
				if (!sep.SchemaIsActivated)
					continue;
				ret.Add(sep);
			}
			return ret.ToArray();
		}

	    internal IEnumerable<string> ApplySchema(ISchemaEndPoint schemaEndPoint)
	    {
		    return SchemaSync.ApplySchema(this, schemaEndPoint);
	    }

        [TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
        public IEnumerable ApplySchema(string schemaEndPointName) {
			// Looks the endpoint up by name and casts it, so an endpoint that is not a schema
			// endpoint raises InvalidCastException here.
			return SchemaSync.ApplySchema(this, (ISchemaEndPoint) EndPoints[schemaEndPointName]);
		}

        public DataTable GetEndPointsDisplayNames(Type endpointType)
        {
            // Builds a list table of active endpoints that are instances of the given type, using
            // the name as both value and display text.
            DataTable table = TypeUtils.CreateListDataTable();
            foreach (EndPointDef endPointDef in EndPoints.Cast<EndPointDef>().Where(endPoint => endPoint.IsActive && endpointType.IsInstanceOfType(endPoint)))
            {
                // The helper skips blank names and names already in the table, so each name
                // appears at most once.
                TypeUtils.AddToListDataTableOnlyIfNotBlankNotDup(table, endPointDef.Name, endPointDef.Name);
            }
            return table;
        }

        public DataTable GetDataElementsDisplayNames(Type dataElementType)
        {
            DataTable table = TypeUtils.CreateListDataTable();
            // Same list-table shape as GetEndPointsDisplayNames, taken from every data element
            // reachable under DataElementsRoot and filtered to active instances of the given type.
            foreach (DataElementDef dataElementDef in DataElementsRoot.GetAllDataElements().Where(dataElement => dataElement.IsActive && dataElementType.IsInstanceOfType(dataElement)))
            {
                TypeUtils.AddToListDataTableOnlyIfNotBlankNotDup(table, dataElementDef.Name, dataElementDef.Name);
            }
            return table;
        }

		#region API for saving rule application
		
		/// <summary>
		/// The short overloads validate by default and write the zipped ruleappx format.
		/// </summary>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public void SaveToFile(string filename)
		{
			SaveToFile(filename, true);
		}

		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public void SaveToFile(string filename, bool validate)
		{
			SaveToFile(filename, validate, true);
		}

		/// <summary>
		/// On success the file holds the serialized application and the stored content hash is
		/// reset, so IsModified reports false afterwards.
		/// </summary>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
        public void SaveToFile(string filename, bool validate, bool ruleappx)
        {
            // Validation runs before anything is changed, so a failed validation leaves the
            // versions and modified time as they were.
            if (validate)
            {
                RuleApplicationValidationErrorCollection errors = Validate();
                if (errors.Count > 0)
                    throw new ValidationFailureException(errors);
            }

            // Stamps the current versions and the modified time before serializing, so the saved
            // file carries them.
            PreSaveActions();

            // Serialization of one instance is serialized across threads by the lock. The
            // in-progress flag also stops the same thread from starting a second serialization
            // while one is running.
            lock (SerializationLock)
            {
                // Refuses to start while another serialization of this instance is in progress;
                // the flag is set only below, inside the lock.
                if (_ruleAppSerializeInProgress) throw new RuleException("This " + typeof(RuleApplicationDef).Name + " is already in use - two threads may not simultaneously use the same " + typeof(RuleApplicationDef).Name + " when calling SaveToFile().");
                // Serializes under the invariant culture so that numbers and dates in the XML do
                // not depend on the machine's culture.
                using (CultureUtility.SwitchThreadCultureToInvariant())
                {
                    _ruleAppSerializeInProgress = true;
                    try
                    {
                        var logActivityBeginTime = DateTime.MinValue;
                        // The ruleappx format is a zip archive holding a single entry named
                        // "ruleapp/" plus the application name.
                        if (ruleappx)
                        {
                            if (File.Exists(filename))
                            {
                                //Handle casing of file.
                                //Note: If newly created, it will take on filename casing.
                                string[] files = Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(filename)), Path.GetFileName(filename), SearchOption.TopDirectoryOnly);
                                // Directory.GetFiles returns the on-disk spelling of the existing
                                // file, so rewriting it keeps that file's original letter case.
                                string existingFilename = files.FirstOrDefault();     //Will be null if file is new
                                if (existingFilename != null)
                                    filename = existingFilename;
                                // The old file is deleted because ZipArchiveMode.Create needs a
                                // file that does not exist yet.
                                File.Delete(filename);
                            }
                            // The archive is disposed before the content hash is reset, so the zip
                            // is complete on disk first.
                            using (var archive = ZipFile.Open(filename, ZipArchiveMode.Create))
                            {
                                // The entry name is built from the application name; readers find
                                // it by the "ruleapp/" prefix alone, so renaming the application
                                // does not break loading.
                                using (var fileInAttachment = archive.CreateEntry("ruleapp/" + Name, CompressionLevel.Optimal).Open())
                                {
                                    XmlSerializationUtility.SaveObjectToStream(fileInAttachment, this);
                                }
                            }
                        }
                        else
                        {
                            // The plain format writes the XML directly to the file.
                            XmlSerializationUtility.SaveObjectToFile(filename, this);
                        }
                        if (logActivityBeginTime != DateTime.MinValue)
                            Global.Log.LogInformation(this, string.Format("RuleApplicationDef.SaveToFile: Successfully saved ruleapp '{0}': {1}: to file '{2}': {3}ms ThreadId: {4}.", Name, Revision, filename, HighResolutionTimer.Instance.GetDuration(logActivityBeginTime).TotalMilliseconds.ToString("#0.000"), Thread.CurrentThread.ManagedThreadId));
                    }
                    catch (UnauthorizedAccessException uaex)
                    {
                        // Permission failures are logged as warnings and rethrown as a
                        // RuleException with the file name. Other failures are logged as errors
                        // below.
                        Global.Log.LogWarning(this, uaex);
                        throw new RuleException("Insufficient permissions to save file '" + filename + "': " + uaex.Message, uaex);
                    }
                    catch (Exception ex)
                    {
                        // Every other failure is logged as an error and wrapped with the file
                        // name. The original exception becomes the inner exception.
                        Global.Log.LogError(this, ex);
                        throw new RuleException("Error saving file '" + filename + "': " + ex.Message, ex);
                    }
                    finally
                    {
                        // Cleared in finally, so a failed save does not leave the instance stuck
                        // in the in-progress state.
                        _ruleAppSerializeInProgress = false;
                    }
                }
            }
            // Runs only after a successful write, because any exception above leaves the method
            // first.
            SetOriginalContentCode();
        }

        /// <summary>
        /// Shared by SaveToFile and GetXml; WriteXml does not call it, so it serializes the
        /// versions as they currently are.
        /// </summary>
        private void PreSaveActions()
        {
            // Called on every save, even for a file loaded at an old version, so saving also
            // upgrades the stored version numbers.
            SetVersionToLatest();
            AuthoringSettings.ModifiedDateTime = DateTime.Now;
        }
		/// <summary>
		/// Serialize the rule application to an XML string.
		/// </summary>
		public string GetXml()
		{
			return GetXml(false);
		}

        /// <summary>
        /// Serialize the rule application to an XML string.
        /// </summary>
        /// <param name="useFormatting">Allows you to choose whether extraneous whitespace, newline characters are added to the xml.</param>
        /// <returns>String containing the Rule Application Xml</returns>
        public string GetXml(bool useFormatting)
        {
            // Stamps the versions and modified time before the lock, so even an XML request that
            // is then refused has already changed them.
            PreSaveActions();
            // Same guard, invariant-culture switch and flag handling as SaveToFile, but the
            // content hash is not reset afterwards.
            lock (SerializationLock)
            {
                if (_ruleAppSerializeInProgress) throw new RuleException("This " + this.GetType().Name + " is already in use - Two threads may not simultaneously use the same " + this.GetType().Name + " when calling GetXml().");
                using (CultureUtility.SwitchThreadCultureToInvariant())
                {
                    _ruleAppSerializeInProgress = true;
                    try
                    {
                        // The return inside try still runs the finally, so the flag is cleared
                        // before the XML string reaches the caller.
                        return XmlSerializationUtility.ObjectToXML(this, useFormatting);
                    }
                    finally
                    {
                        _ruleAppSerializeInProgress = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the XML from a file of either format; the file stream is closed when the read is
        /// done.
        /// </summary>
        internal static string GetXml(string filename) {
            using (var fileStream = File.OpenRead(filename)) {
                return GetXml(fileStream);
            }
        }

        /// <summary>
        /// Detects the format from the first two bytes and returns the application XML from either
        /// a zip archive or a plain XML stream.
        /// </summary>
        internal static string GetXml(Stream stream) {
            var isRuleappX = true;
            // A non-seekable stream is copied into memory first, because detecting the format
            // needs a rewind after reading the signature.
            if (!stream.CanSeek) {
                // copy to new seekable stream
                var newStream = new MemoryStream();
                stream.CopyTo(newStream);
                newStream.Position = 0;
                stream = newStream;
            }
            // Always true by this point, since any non-seekable stream has been replaced by the
            // in-memory copy.
            if (stream.CanSeek) {
                // Fixed two-byte signature compared against the start of the stream; a match
                // selects the archive reader.
                var magicNumbers = new[] { (byte)0x50, (byte)0x4B };
                var buffer = new byte[magicNumbers.Length];
                // A stream shorter than two bytes cannot fill the buffer, so it cannot match the
                // signature and is read as plain XML.
                stream.Read(buffer, 0, buffer.Length);
                // Rewinds so that the chosen reader starts from the first byte.
                stream.Position = 0;
                // The byte arrays are compared by content. Reference equality would never match
                // two different arrays.
                isRuleappX = StructuralComparisons.StructuralEqualityComparer.Equals(buffer, magicNumbers);
            }
            // Either path returns the XML of the application as text.
            return isRuleappX ? GetXmlFromRuleappX(stream) : GetXmlFromRuleapp(stream);
        }

        /// <summary>
        /// Returns the whole stream as text; disposing the reader also closes the stream.
        /// </summary>
        private static string GetXmlFromRuleapp(Stream stream) {
            using (var sr = new StreamReader(stream)) {
                return sr.ReadToEnd();
            }
        }
    
        private static string GetXmlFromRuleappX(Stream stream) {
            // leaveOpen is true, so the caller's stream stays open after the archive is disposed.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read, true)) {
                // Takes the first entry whose path starts with "ruleapp/", compared without regard
                // to case, so the entry name after the prefix does not matter.
                var df = archive.Entries.FirstOrDefault(entry => entry.FullName.StartsWith("ruleapp/", StringComparison.OrdinalIgnoreCase));
                // An archive without such an entry is rejected rather than returning empty text.
                if (df == null) {
                    throw new InvalidOperationException("The ruleappx file does not contain a rule application.");
                }
                using (var s = df.Open()) {
                    // Only the root element and its content are returned; content before the root
                    // is dropped.
                    return GetStringFromXmlStream(s);
                }
            }
        }

        /// <summary>
        /// MoveToContent skips the declaration, comments and whitespace before the root, so the
        /// result starts at the root element.
        /// </summary>
        private static string GetStringFromXmlStream(Stream stream) {
            using (var reader = XmlReader.Create(stream)) {
                reader.MoveToContent();
                try {
                    // ReadOuterXml returns the root element with all of its descendants as one
                    // string.
                    return reader.ReadOuterXml();
                }
                finally {
                    reader.Dispose();
                }
            }
        }

        /// <summary>
        /// Serialize the <c>RuleApplicationDef</c> to an <c>XmlWriter</c>.
        /// </summary>
        /// <param name="writer">A <c>XmlWriter</c> to receive
        ///   the rule application as serialized XML.</param>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
        public void WriteXml(XmlWriter writer)
        {
            // Writes to a caller-supplied writer under the same lock and in-progress guard as
            // SaveToFile. It neither stamps versions nor resets the content hash.
            lock (SerializationLock)
            {
                if (_ruleAppSerializeInProgress) throw new RuleException("This " + GetType().Name + " is already in use - Two threads may not simultaneously use the same " + GetType().Name + " when calling WriteXml().");
                using (CultureUtility.SwitchThreadCultureToInvariant())
                {
                    _ruleAppSerializeInProgress = true;
                    try
                    {
                        // The serializer is built for the runtime type, so a subclass instance is
                        // written with its own members.
                        XmlSerializer ser = new XmlSerializer(this.GetType());
                        ser.Serialize(writer, this);
                    }
                    finally
                    {
                        _ruleAppSerializeInProgress = false;
                    }
                }
            }
        }
        #endregion API for saving rule application
        internal const bool RuleAppSerializeInProgressDefault = false;
        /// <summary>
        /// Set only inside the serialization methods while holding SerializationLock, and cleared
        /// in their finally blocks.
        /// </summary>
        internal bool _ruleAppSerializeInProgress = RuleAppSerializeInProgressDefault;

		private int _lastValidateContentCode;

		internal bool RuleAppSerializeInProgress
        {
            [DebuggerStepThrough]
            get { return _ruleAppSerializeInProgress; }
        }


        #region Properties serialized as attributes

		/// <summary>
		/// Reported as the name while the stored base name is null or empty.
		/// </summary>
		private const string _defaultName = "NewApplication";

		[XmlAttribute][ModelProperty]
		public override string Name
		{
            [DebuggerStepThrough]
			get
			{
				// An empty stored name reads as "NewApplication", so the XML name attribute is
				// never empty; for example new RuleApplicationDef() reports "NewApplication".
				return string.IsNullOrEmpty(base.Name)
				       	? _defaultName
				       	: base.Name;
			}
			set
			{
				base.Name = value;
			}
		}
		/// <summary>
		/// Always true, so the name attribute is always written, including the default.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override bool NameSpecified {
			get { return true; }
			set { ;}
		}

        [XmlAttribute]
		public bool IsolatedTestDomain
		{
            [DebuggerStepThrough]
            get { return _isolatedTestDomain; }
            set { _isolatedTestDomain = value; }
        }
        /// <summary>
        /// Written only when it is false, the non-default value; the setter ignores assignments.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsolatedTestDomainSpecified
		{
            get { return _isolatedTestDomain == false; }
            set { ;}
        }

        /// <summary>
        /// Compares the current content hash with the one recorded at load or save. Only a true
        /// result is cached.
        /// </summary>
        public bool IsModified()
        {
            // Once true, later calls return at once without hashing again until
            // SetOriginalContentCode clears the cache. A false result is recomputed on every call.
            if (_isAppModifiedCached) return _isAppModifiedCached;
            _isAppModifiedCached = GetContentCode() != OriginalContentCode;
            return _isAppModifiedCached;
        }

		/// <summary>
		/// Recorded by SetOriginalContentCode; it has no setter and is not serialized.
		/// </summary>
		[XmlIgnore][TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public int OriginalContentCode { get { return _originalContentCode; } }
		
        /// <summary>
        /// Sets the original hash of the rule repository to the current hash.  Used when we are finished testing, or before we have modified a copy of an application for testing and recalculated its hash
        /// </summary>
        public void SetOriginalContentCode() {
            // Taking the current hash as the baseline makes IsModified false until the content
            // changes again, and clearing the cache forces the next check to rehash.
            _originalContentCode = GetContentCode();
            _isAppModifiedCached = false;
        }

        /// <summary>
        /// Always true, so the id is always written.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool IdSpecified
		{
			get { return true; }
			set { ;}
		}

        [XmlIgnore][TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
        public override bool IsTestableNode
        {
            get { return false; }
        }

        #endregion

		#region Children

        /// <summary>
        /// The type tests run in this order and the first one that matches picks the collection.
        /// Categories are not reachable through this method.
        /// </summary>
        public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
        {
			// Entity types resolve to the entity collection.
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(EntityDef), collectionMemberType))
                return Entities;
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(DataElementDef), collectionMemberType))
				return DataElements;
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(EndPointDef), collectionMemberType))
				return EndPoints;
			// Rule element types resolve to the rule sets collection. The RuleElements property
			// goes through this path.
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef), collectionMemberType))
				return RuleSets;
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(UdfLibraryDef), collectionMemberType))
				return UdfLibraries;
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(DecisionDef), collectionMemberType))
				return Decisions;

            // Any other type is rejected with an exception rather than returning null.
            throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
        }

	    /// <summary>
	    /// Vocabulary children come first when a vocabulary exists; the other seven collections
	    /// always follow in the same order.
	    /// </summary>
	    [NotNull]
		public override RuleRepositoryDefCollection[] GetAllChildCollections() {
            if (Vocabulary != null) {
				return new RuleRepositoryDefCollection[] { Vocabulary.GetAllChildren(), Entities, DataElements, EndPoints, RuleSets, Categories, UdfLibraries, this.Decisions };
			}
            return new RuleRepositoryDefCollection[] { Entities, DataElements, EndPoints, RuleSets, Categories, UdfLibraries, this.Decisions };
        }

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			// The base result is combined with each child's result by bitwise OR, so a match found
			// in any child sets its flag in the returned context.
			RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			if (recurseIntoChildren)
			{
				// Each child is searched recursively through all of its own collections.
				foreach (RuleRepositoryDefCollection coll in GetAllChildCollections())
					foreach (RuleRepositoryDefBase child in coll)
						result |= child.ContainsText(searchMode, searchText, true);
			}
			return result;
		}

        [XmlIgnore]
        public override string AuthoringElementTypeName
        {
            get { return "Rule Application"; }
        }

        #endregion

        #region Behavioral Properties

        [XmlIgnore]
        public override bool IsRootItem
        {
            get { return true; }
        }
        #endregion

        #region Upgrade

        /// <summary>
        /// Runs each upgrade step whose version gate applies to the loaded FeatureVersion, oldest
        /// first. Every failure becomes a warning, and warnings are raised together at the end.
        /// </summary>
        private void UpgradeImportedDefIfNeeded(string xml)
        {
            Stream upgradeStream = null;
            try
            {
                // Passed by reference to the default-date upgrade, which may change it.
                var cultureState = new CultureState(CultureInfo.CurrentCulture);
                // With CurrentFeatureVersion at 106, every "CurrentFeatureVersion >= n" test below
                // is true, so only the loaded FeatureVersion decides. For example a file at 35
                // runs the groups gated at 36, 43, 70, 73, 78 and 102, plus the two unconditional
                // web service steps.
                if (FeatureVersion <= 2 && CurrentFeatureVersion >= 3)
                {
                    UpgradeIsEmbeddedOnly();
                    UpgradeToComplexDataType();
                    UpgradeCollectionBaseIndex();
                }
                if (FeatureVersion <= 3 && CurrentFeatureVersion >= 4)
                    UpgradeRuleSetFireAndRunModes26();
                if (FeatureVersion < 7 && CurrentFeatureVersion >= 7)
                    UpgradeToRevelation();
                if (FeatureVersion < 8 && CurrentFeatureVersion >= 8)
                    UpgradeFromNonDelimitedDefaultValues();
                if (FeatureVersion < 9 && CurrentFeatureVersion >= 9)
                    UpgradeImportedConstraints();
                if (FeatureVersion < 10 && CurrentFeatureVersion >= 10)
                    RuleApplicationUpgraders.UpgradeToRevelationPlus(this, xml, upgradeStream);
                if (FeatureVersion < 11 && CurrentFeatureVersion >= 11)
                    RuleApplicationUpgraders.UpgradeToDynamicValueLists(this, xml, upgradeStream);
                // This step runs for files below 13 under a current version of 12 or later.
                if (FeatureVersion < 13 && CurrentFeatureVersion >= 12)
                    RuleApplicationUpgraders.UpgradeDataSetFieldCollHandling(this, xml, upgradeStream);
                if (FeatureVersion < 13 && CurrentFeatureVersion >= 13)
                {
                    RuleApplicationUpgraders.UpgradeObjectSchemaSerializerSettings(this, xml, upgradeStream);
                    RuleApplicationUpgraders.EnsureLanguageRuleDefNestedDefGuidsUnique(this, xml, upgradeStream);
                }
                if (FeatureVersion < 18 && CurrentFeatureVersion >= 18)
                {
                    RuleApplicationUpgraders.UpgradeToUnifiedLinkedEmbeddedModel(this, xml, upgradeStream);
                    RuleApplicationUpgraders.CleanQueryReturnEnumeration(this, xml, upgradeStream);
                    RuleApplicationUpgraders.UpgradeEntityClassificationsOnFields(this, xml, upgradeStream);
                }
                if (FeatureVersion < 22 && CurrentFeatureVersion >= 22)
                {
                    RuleApplicationUpgraders.UpgradeWebServiceMappings(this, xml, upgradeStream);
                    RuleApplicationUpgraders.UpgradeDefaultDateValues(this, xml, upgradeStream, ref cultureState);
                }
                // From here on the gates test only the loaded version.
                if (FeatureVersion < 33)
                    RuleApplicationUpgraders.MoveEmbeddedXsdFromEntityDefsInfoToXmlSchemaDef(this);
                if (FeatureVersion < 36)
                {
                    RuleApplicationUpgraders.UpgradeCrossSchemaReferences(this, xml, upgradeStream);
                    RuleApplicationUpgraders.UpgradeInternalSchemaXSDValidation(this, xml, upgradeStream);
                    RuleApplicationUpgraders.ClearAllLanguageRuleHintTables(this);
                    RuleApplicationUpgraders.ReplaceInvalidRuleAppName(this);
                    RuleApplicationUpgraders.UpgradeAttributesFunctionRename(this, _upgraderMessageList);
                    RuleApplicationUpgraders.UpgradeCircularReferences(this);
                    RuleApplicationUpgraders.RemoveValidations(this, xml, upgradeStream);
                    var changedFunctionNames = new List<string> { "getentityid", "getentityname", "getname", "getxpath", "getelementid", "getattribute" };
                    RuleApplicationUpgraders.UpGradeAttributeFunctionOverloadChanges(this, _upgraderMessageList, changedFunctionNames);
                }
                if (FeatureVersion < 43)
                    RuleApplicationUpgraders.UpgradeLegacyXmlSchemaDefMappedNames(this, _upgraderMessageList);
                if (FeatureVersion < 70)
                    UpgradeXsdAnonEntities.Upgrade(this, UpgraderWarnings);
                // These two steps run on every load whatever the version.
                RuleApplicationUpgraders.UpgradeWebServiceSchemaAssemblyDef(this);
                RuleApplicationUpgraders.UpgradeWebServiceDefRemoveServices(this);
                if (FeatureVersion < 73)
                    UpgradeGetEntityId.Upgrade(this, _upgraderMessageList);
                if (FeatureVersion < 78)
                    RuleApplicationUpgraders.UpgradeHaltOnErrorToRuntimeErrorPolicy(FeatureVersion, this, xml);
                if (FeatureVersion < 102)
                    RuleApplicationUpgraders.UpgradeDecisionTableCompatibilityMode(this);
            }
            catch (Exception ex)
            {
                // The upgrade notes gathered before the failure are logged so they are not lost.
                if (UpgraderMessageList.Length != 0)
                    Global.Log.LogWarning(this, string.Format("RuleApplicationDef.Load: Successfully loaded ruleapp: '{0}': {1}. Following are the upgrade messages:-{2}", Name, Revision, Utility.StringArrayToNewlineDelimitedString(UpgraderMessageList)));
                // A failure stops the remaining upgrade steps and is recorded as a warning
                // together with its exception type name.
                UpgraderWarnings.Add("Exception during upgrade: " + ex.Message + " (" + ex.GetType().Name + ")");
            }
            // Set to current even when a step failed, so this instance is treated as upgraded from
            // now on.
            FeatureVersion = CurrentFeatureVersion;
            // Any warning, whether from a failed step or from steps such as
            // UpgradeImportedConstraints, turns into one exception that carries all warnings and
            // this instance.
            if (UpgraderWarnings.Count > 0)
                throw new RuleAppUpgraderException(UpgraderWarnings, this);
        }

        /// <summary>
        /// A field of the default kind or a collection that has sub-fields becomes Complex; fields
        /// with no sub-fields keep their data type.
        /// </summary>
        private void UpgradeToComplexDataType()
        {
            foreach (EntityDef entity in Entities)
            {
                foreach (FieldDef field in entity.GetAllFields())
                {
                    // Only two field kinds are candidates; every other kind is left as it is.
                    if (field.FieldDefType == default(FieldDefType) || field.FieldDefType == FieldDefType.Collection)
                    {
                        if (field.Fields.Count > 0)
                            field.DataType = DataType.Complex;
                    }
                }
            }
        }

        /// <summary>
        /// Maps older fire modes on each entity's direct rule sets to fire and run mode pairs.
        /// Nested rule sets and independent rule sets are not changed.
        /// </summary>
        private void UpgradeRuleSetFireAndRunModes26()
        {
            foreach (EntityDef entity in Entities)
            {
                foreach (RuleElementDef ruleElement in entity.RuleElements)
                {
                    var ruleSet = ruleElement as RuleSetDef;
                    if (ruleSet == null)
                        continue;
                    // The default fire mode keeps its fire mode and is given the optimized run
                    // mode.
                    if (ruleSet.FireMode == default(RuleSetFireMode))
                    {
                        ruleSet.RunMode = RuleSetRunMode.Optimized;
                    }
                    else if (ruleSet.FireMode == RuleSetFireMode.Procedural)
                    {
                        // Procedural becomes Auto. A default or run-until-resolved run mode
                        // becomes sequential run-once, and any other run mode becomes plain
                        // sequential.
                        ruleSet.FireMode = RuleSetFireMode.Auto;
                        if (ruleSet.RunMode == default(RuleSetRunMode))
                            ruleSet.RunMode = RuleSetRunMode.SequentialRunOnce;
                        else if (ruleSet.RunMode == RuleSetRunMode.RunUntilResolved)
                            ruleSet.RunMode = RuleSetRunMode.SequentialRunOnce;
                        else
                            ruleSet.RunMode = RuleSetRunMode.Sequential;
                    }
                    else if (ruleSet.FireMode == RuleSetFireMode.Explicit)
                    {
                        ruleSet.RunMode = RuleSetRunMode.SequentialRunOnce;
                    }
                }
            }
        }

        /// <summary>
        /// Re-applies each activated XML schema definition and turns every entity or field removal
        /// it reports into an upgrade warning.
        /// </summary>
        private void UpgradeImportedConstraints()
        {
            foreach (ISchemaEndPoint schemaEndPoint in GetSchemaEndPoints())
            {
                // Other schema endpoint kinds are skipped.
                var xmlSchemaDef = schemaEndPoint as XmlSchemaDef;
                if (xmlSchemaDef == null)
                    continue;
                string[] results = new XmlSchemaDefController(xmlSchemaDef).Apply();
                var removed = new List<string>();
                foreach (string result in results)
                {
                    // Results are matched after lower-casing, so "Removed Address" and "removed
                    // address" both count as removals.
                    if (result.ToLower().StartsWith("removed "))
                        removed.Add(result);
                }
                // A single warning lists every removal for that schema; because any warning ends
                // in an upgrade exception, a removal makes the load fail.
                if (removed.Count > 0)
                    UpgraderWarnings.Add("at least one entity or field removed during Xsd Upgrade: " + Environment.NewLine + Utility.StringCollectionToNewlineDelimitedString(removed));
            }
        }

        /// <summary>
        /// Wraps stored default values in string delimiters: string-typed entity fields first, then
        /// default-typed variable declarations in entity rule sets and in independent rule sets.
        /// </summary>
        private void UpgradeFromNonDelimitedDefaultValues()
        {
            foreach (EntityDef entity in Entities)
            {
                // Only fields of data type String are changed; other types keep their defaults
                // unchanged.
                foreach (FieldDef field in entity.GetAllFields().Where(fld => fld.DataType == DataType.String))
                    AddDelimitingQuotesIfNec(field);
            }
            foreach (EntityDef entity in Entities)
            {
                foreach (RuleSetDef ruleSet in entity.GetAllRuleSets())
                {
                    foreach (RuleElementDef ruleElement in ruleSet.GetAllRuleElements())
                    {
                        var declareVariable = ruleElement as DeclareVariableActionDef;
                        // Only declarations left at the default data type are changed.
                        if (declareVariable != null && declareVariable.DataType == default(DataType))
                        {
                            AddDelimitingQuotesIfNec(declareVariable);
                            var sqlQueryAction = ruleElement as ExecuteSqlQueryActionDef;
                            if (sqlQueryAction != null)
                                AddDelimitingQuotesIfNec(sqlQueryAction);
                        }
                    }
                }
            }
            // Independent rule sets get the same treatment as the entity rule sets above.
            foreach (RuleSetDef ruleSet in GetAllRuleSets())
            {
                foreach (RuleElementDef ruleElement in ruleSet.GetAllRuleElements())
                {
                    var declareVariable = ruleElement as DeclareVariableActionDef;
                    if (declareVariable != null && declareVariable.DataType == default(DataType))
                        AddDelimitingQuotesIfNec(declareVariable);
                }
            }
        }

        internal StringCollection GetUpgraderWarnings()
        {
            return UpgraderWarnings;
        }

        /// <summary>
        /// Turns a raw default into a quoted literal; for example the value He said "hi" becomes
        /// "He said ""hi""".
        /// </summary>
        private static void AddDelimitingQuotesIfNec(FieldDef field)
        {
            using (CultureUtility.SwitchThreadCultureToInvariant())
            {
                string defaultValue = field.DefaultValue;
                // Null or empty defaults stay as they are, so an empty value does not become a
                // pair of quotes.
                if (string.IsNullOrEmpty(defaultValue))
                    return;
                // Inner quotes are doubled before the outer pair is added, so the quoted text
                // still reads back to the original value.
                field.DefaultValue = "\"" + defaultValue.Replace("\"", "\"\"") + "\"";
            }
        }

        private static void AddDelimitingQuotesIfNec(DeclareVariableActionDef variableDef)
        {
            if (string.IsNullOrEmpty(variableDef.DefaultValue))
                return;
            variableDef.DefaultValue = "\"" + variableDef.DefaultValue.Replace("\"", "\"\"") + "\"";
        }

        private static void AddDelimitingQuotesIfNec(ExecuteSqlQueryActionDef queryActionDef)
        {
            if (string.IsNullOrEmpty(queryActionDef.DefaultReturnValue))
                return;
            queryActionDef.DefaultReturnValue = "\"" + queryActionDef.DefaultReturnValue.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Replaces each inline list in the given collection with an inline table plus a matching
        /// query, and descends into folders.
        /// </summary>
        internal void ProcessDataElementContainerRecurseForInlineTables(DataElementDefCollection deItems)
        {
            for (int i = 0; i < deItems.Count; i++)
            {
                DataElementDef dataElement = deItems[i];
                // The list is swapped in place at index i, and a query def is appended to the end
                // of the same collection.
                if (dataElement is ListDef)
                    ConvertListDefToTableDef(deItems, i, (ListDef)dataElement);
                // Folders are processed recursively, so lists nested at any depth are converted
                // too.
                if (dataElement is DataFolderDef)
                    ProcessDataElementContainerRecurseForInlineTables(((DataFolderDef)dataElement).DataElements);
            }
        }

        /// <summary>
        /// For a list named Colors this leaves a table named Colors at the list's position and
        /// appends a query named ColorsQuery running "SELECT Value, DisplayName FROM Colors".
        /// </summary>
        private static void ConvertListDefToTableDef(DataElementDefCollection deItems, int indexOf, ListDef listDef)
        {
            var tableDef = new TableDef(listDef.Name, TableSourceType.Inline);
            ConvertListDefToTableDef(listDef.ListSettings, tableDef.TableSettings);
            // Each version is copied with its names, dates and formulas, and gets its own inline
            // table built from the version's list settings.
            foreach (RuleVersion version in listDef.ListSettings.Versions)
            {
                var versionSettings = new TableSettings();
                versionSettings.TableSourceType = TableSourceType.Inline;
                tableDef.TableSettings.Versions.Add(new RuleVersion(version.Name, version.CreatedAsOfDate, version.EffectiveDate, version.CreatedAsOfDateFormula, version.EffectiveDateFormula, versionSettings));
                ConvertListDefToTableDef((ListSettings)version.ExceptionValue, versionSettings);
            }
            // Overwriting the list at its index keeps the other items where they were.
            deItems[indexOf] = tableDef;
            // The query reads the inline table directly by name, so the table name and the query
            // text must stay in step.
            var queryDef = (SqlQueryDef)deItems.Add(new SqlQueryDef(tableDef.Name + "Query"));
            queryDef.SqlQuerySettings.SqlQuerySource = SqlQuerySource.InlineTable;
            queryDef.SqlQuerySettings.QueryText = "SELECT Value, DisplayName FROM " + tableDef.Name;
        }

        /// <summary>
        /// Builds a one-table data set with Value and DisplayName columns from the inline list
        /// items.
        /// </summary>
        private static void ConvertListDefToTableDef(ListSettings listSettings, TableSettings ret)
        {
            var dataSet = new DataSet();
            dataSet.Tables.Add(new DataTable());
            dataSet.Tables[0].Columns.Add("Value");
            // Value is the primary key, which is what lets Rows.Contains check for duplicates.
            dataSet.Tables[0].PrimaryKey = new DataColumn[] { dataSet.Tables[0].Columns[0] };
            dataSet.Tables[0].Columns.Add("DisplayName");
            foreach (ListItemDef listItem in listSettings.InlineListItems)
            {
                // The first item with a given value wins: items (A, Apple) and (A, Avocado) give a
                // single row, A, Apple.
                if (!dataSet.Tables[0].Rows.Contains(listItem.Value))
                    dataSet.Tables[0].Rows.Add(listItem.Value, listItem.DisplayName);
            }
            ret.InlineDataSet = dataSet;
        }

        /// <summary>
        /// Reports complex entity-state fields that have more than one sub-field on schema-backed
        /// entities, then re-applies the imported schemas.
        /// </summary>
        private void UpgradeToRevelation()
        {
            foreach (EntityDef entity in Entities)
            {
                // Only entities linked to an external schema entity are checked.
                if (entity.ExternalSchemaEntityDef == null)
                    continue;
                foreach (FieldDef field in entity.GetAllFields().Where(fld => fld.StateLocation == StateLocation.EntityState))
                {
                    if (field.DataType == DataType.Complex && field.Fields.Count > 1)
                        UpgraderWarnings.Add(string.Format("Expected exactly one sub field in target complex field / collection but got {0}: {1}", field.Fields.Count, field.Name));
                }
            }
            // Schema re-application comes after the checks, and its removals also become warnings.
            UpgradeImportedConstraints();
        }

        /// <summary>
        /// Shifts remove-member indexes from zero-based to one-based, but only where the expression
        /// is exactly the literal 0.
        /// </summary>
        private void UpgradeCollectionBaseIndex()
        {
            foreach (EntityDef entity in Entities)
            {
                foreach (RuleElementDef ruleElement in entity.RuleElements)
                {
                    var removeAction = ruleElement as RemoveCollectionMemberActionDef;
                    // The expression is trimmed first, so " 0 " also becomes "1"; any other
                    // expression, such as "i - 1", is left unchanged.
                    if (ruleElement.RuleElementType == RuleElementType.Action && removeAction != null && removeAction.MemberIndexExpression.Trim() == "0")
                        removeAction.MemberIndexExpression = "1";
                }
            }
        }

        /// <summary>
        /// Marks an entity as independent exactly when no field of any entity uses it as its data
        /// type.
        /// </summary>
        private void UpgradeIsEmbeddedOnly()
        {
            var referencedEntityNames = new List<string>();
            foreach (EntityDef entity in Entities)
            {
                foreach (FieldDef field in entity.GetAllFields())
                {
                    if (field.IsAnEntityDataType && !referencedEntityNames.Contains(field.DataTypeEntityName))
                        referencedEntityNames.Add(field.DataTypeEntityName);
                }
            }
            // A second pass, because the full set of referenced names has to be known before any
            // flag is set. For example if Order has a field of type Customer, Customer becomes not
            // independent.
            foreach (EntityDef entity in Entities)
                entity.IsIndependent = !referencedEntityNames.Contains(entity.Name);
        }

        /// <summary>
        /// Called after deserialization and before the instance is returned. The steps have to run
        /// in this order.
        /// </summary>
        [Obfuscation]
        internal void InitAfterDeSerialize(string xml)
        {
            // Taken before UpgradeImportedDefIfNeeded resets FeatureVersion to the current value.
            _loadedFeatureVersion = FeatureVersion;
            // Lookups and parents have to exist before the upgraders walk and edit the model.
            InitNonPersistedProperties();
            // An upgrade exception leaves this method here, so the content hash below is not
            // recorded for an application that failed to upgrade.
            UpgradeImportedDefIfNeeded(xml);
            // Taking the baseline after the upgrade means changes made only by the upgrade do not
            // count as modifications.
            SetOriginalContentCode();
            RepositoryAssemblyFileVersion = Global.AssemblyFileVersion;
        }

        #endregion Upgrade

        #region Item lookup

        /// <summary>
        /// Rebuilds everything that is not stored in the XML: the Guid lookup, missing parent
        /// links, and the security table.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void InitNonPersistedProperties()
        {
            // Starting empty means calling this again rebuilds the table rather than adding
            // duplicates to it.
            _itemGuidsLookup.Clear();
            AddToItemGuidsLookup(this);
            // Each root is parented only if it has no parent yet, then registered, then its
            // children are registered by member type.
            if (RuleSetsRoot.Parent == null)
                RuleSetsRoot.SetParent(this);
            AddToItemGuidsLookup(RuleSetsRoot);
            AddRuleDefGuids(RuleSetsRoot, RuleSetsRoot.GetChildCollection(typeof(RuleSetDefBase)), typeof(RuleSetDefBase));
            if (DataElementsRoot.Parent == null)
                DataElementsRoot.SetParent(this);
            AddToItemGuidsLookup(DataElementsRoot);
            AddRuleDefGuids(DataElementsRoot, DataElementsRoot.GetChildCollection(typeof(DataElementDef)), typeof(DataElementDef));
            if (EndPointsRoot.Parent == null)
                EndPointsRoot.SetParent(this);
            AddToItemGuidsLookup(EndPointsRoot);
            AddRuleDefGuids(EndPointsRoot, EndPointsRoot.GetChildCollection(typeof(EndPointDef)), typeof(EndPointDef));
            // Entities and their rule set roots get parents when missing, then are registered
            // together with their fields and rule elements.
            foreach (EntityDef entity in Entities)
            {
                if (entity.RuleSetsRoot.Parent == null)
                    entity.RuleSetsRoot.SetParent(entity);
                if (entity.Parent == null)
                    entity.SetParent(this);
                AddToItemGuidsLookup(entity);
                AddToItemGuidsLookup(entity.RuleSetsRoot);
                AddRuleDefGuids(entity, entity.Fields, typeof(FieldDef));
                AddRuleDefGuids(entity, entity.RuleElements, typeof(RuleElementDef));
            }
            // Security is collected after the Guid lookup is complete, because ancestor lookups
            // depend on it.
            AddItemsSecurity();
        }

        /// <summary>
        /// Records the permissions of every def that has them, and subscribes to each def's
        /// PropertyChanged so that security edits are picked up.
        /// </summary>
        private void AddItemsSecurity()
        {
            VisitDefs(def =>
            {
                if (def.SecurityPermissionsSpecified)
                    AddItemSecurityPermissions(def.Guid, def.SecurityPermissions);
                // The subscription is made for every visited def, including defs without
                // permissions.
                def.PropertyChanged += DefSecurityChanges;
            });
        }

        /// <summary>
        /// Re-reads the sender's permissions and replaces its entry; the sender is expected to be a
        /// repository def.
        /// </summary>
        protected internal void SecurityPermissionModified(object sender, EventArgs args)
        {
            var def = sender as RuleRepositoryDefBase;
            AddItemSecurityPermissions(def.Guid, def.SecurityPermissions);
        }

        /// <summary>
        /// Replace semantics: an existing entry for the Guid is removed first, so Add never sees a
        /// duplicate key.
        /// </summary>
        protected internal void AddItemSecurityPermissions(Guid guid, SecurityPermissionCollection permissions)
        {
            if (_itemsSecurityLookup.ContainsKey(guid))
                _itemsSecurityLookup.Remove(guid);
            _itemsSecurityLookup.Add(guid, permissions);
        }

        protected internal void RemoveItemSecurityPermissions(Guid guid)
        {
            if (_itemsSecurityLookup.ContainsKey(guid))
                _itemsSecurityLookup.Remove(guid);
        }

        /// <summary>
        /// Combines the item's own permissions with those of every ancestor, from the nearest
        /// parent up to the root.
        /// </summary>
        protected internal SecurityPermissionCollection LookupItemSecurityPermissions(Guid guid)
        {
            var permissions = new SecurityPermissionCollection();
            SecurityPermissionCollection itemPermissions;
            if (_itemsSecurityLookup.TryGetValue(guid, out itemPermissions))
                permissions.AddRange(itemPermissions);
            // An unknown Guid has no parent to walk, so only its own entry, if any, is returned.
            for (RuleRepositoryDefBase def = LookupItem(guid)?.Parent; def != null; def = def.Parent)
            {
                if (_itemsSecurityLookup.TryGetValue(def.Guid, out itemPermissions))
                    permissions.AddRange(itemPermissions);
            }
            return permissions;
        }

        /// <summary>
        /// Used for the application and root containers: a def whose Guid is already registered is
        /// given a new Guid rather than replacing the existing entry.
        /// </summary>
        private void AddToItemGuidsLookup(RuleRepositoryDefBase def)
        {
            // The first def with a given Guid keeps it. A later duplicate is re-keyed, which
            // changes that def's persisted Guid.
            if (_itemGuidsLookup.ContainsKey(def.Guid))
                def.Guid = Guid.NewGuid();
            _itemGuidsLookup.Add(def.Guid, def);
        }

        /// <summary>
        /// Registers every def of the given member type in the collection and recurses into
        /// matching children. Unlike AddToItemGuidsLookup, a repeated Guid here replaces the
        /// earlier entry.
        /// </summary>
        private void AddRuleDefGuids(IParent parent, RuleRepositoryDefCollection defs, Type collectionMemberType)
        {
            // Items that are not instances of the member type are skipped, as are all items when
            // no type is given.
            foreach (RuleRepositoryDefBase def in defs.Cast<RuleRepositoryDefBase>().Where(item => collectionMemberType != null && collectionMemberType.IsInstanceOfType(item)))
            {
                if (def.Parent == null)
                    def.SetParent(parent);
                // The indexer overwrites, so the last def registered under a Guid is the one the
                // lookup returns.
                _itemGuidsLookup[def.Guid] = def;
                var sqlQueryDef = def as SqlQueryDef;
                sqlQueryDef?.SqlQuerySettings.SetParent(sqlQueryDef);
                var tableDef = def as TableDef;
                tableDef?.TableSettings.SetParent(tableDef);
                var exclusiveRule = def as ExclusiveRuleDef;
                // Exclusive rules keep sub-rules outside their ordinary child collection, so the
                // default sub-rules root, conditions and default sub-rules are registered here.
                if (exclusiveRule != null)
                {
                    if (exclusiveRule.DefaultSubRulesRoot.Parent == null)
                        exclusiveRule.DefaultSubRulesRoot.SetParent(exclusiveRule);
                    _itemGuidsLookup[exclusiveRule.DefaultSubRulesRoot.Guid] = exclusiveRule.DefaultSubRulesRoot;
                    AddRuleDefGuids(exclusiveRule, exclusiveRule.Conditions, typeof(RuleElementDef));
                    AddRuleDefGuids(exclusiveRule, exclusiveRule.DefaultSubRules, typeof(RuleElementDef));
                }
                else if (collectionMemberType != null)
                {
                    // Other defs recurse through their own child collection of the same member
                    // type, if they have one.
                    RuleRepositoryDefCollection children = def.GetChildCollection(collectionMemberType);
                    if (children != null)
                        AddRuleDefGuids(def, children, collectionMemberType);
                }
            }
        }

        /// <summary>
        /// True once any def has an entry in the security table.
        /// </summary>
        [Obfuscation]
        internal bool HasSecurityPermissions
        {
            get { return _itemsSecurityLookup.Count > 0; }
        }

        /// <summary>
        /// Tries the Guid table first and falls back to a search from this node when the Guid is
        /// not registered; it returns null when neither finds it.
        /// </summary>
        [Obfuscation]
        internal RuleRepositoryDefBase LookupItemReturnNull(Guid guid)
        {
            RuleRepositoryDefBase item;
            // The fallback covers defs added after the last rebuild that were never put in the
            // table.
            if (!_itemGuidsLookup.TryGetValue(guid, out item))
                item = LookupItemThisNode(guid);
            return item;
        }

        [Obfuscation]
        internal RuleRepositoryDefBase LookupItemReturnNull(string name)
        {
            return LookupItemThisNode(name);
        }

        public override RuleRepositoryDefBase LookupItem(Guid guid)
        {
            return LookupItemReturnNull(guid);
        }

        /// <summary>
        /// Walks a dotted path that starts with the application name, taking the first
        /// ordinal-equal name found across all child collections at each step.
        /// </summary>
        public RuleRepositoryDefBase LookupItemByFullName(string fullName)
        {
            // A null path throws, while an empty path returns null.
            if (fullName == null)
                throw new ArgumentNullException("fullName");
            if (fullName.Length == 0)
                return null;
            // Names containing a dot cannot be addressed, because the path is split on every dot.
            string[] names = fullName.Split('.');
            // The first segment must equal the application name exactly, case included; for
            // example "MyApp.Customer.Name" needs an application named MyApp.
            if (names[0] != Name)
                return null;
            RuleRepositoryDefBase current = this;
            int index = 1;
            while (index < names.Length)
            {
                string name = names[index];
                var languageRule = current as LanguageRuleDef;
                // A language rule is replaced by the rule element it wraps before its children are
                // searched.
                if (languageRule?.RuleElement != null)
                    current = languageRule.RuleElement;
                var ruleSet = current as RuleSetDef;
                // For an independent rule set a "rules" segment in any letter case is skipped, so
                // "MyApp.Calc.Rules.Step1" resolves like "MyApp.Calc.Step1".
                if (ruleSet != null && ruleSet.IsIndependent && string.Equals(name, "rules", StringComparison.OrdinalIgnoreCase))
                {
                    index++;
                    continue;
                }
                bool found = false;
                // Collections are searched in GetAllChildCollections order, so a name present in
                // two collections resolves to the first one.
                foreach (RuleRepositoryDefCollection collection in current.GetAllChildCollections())
                {
                    for (int i = 0; i < collection.Count; i++)
                    {
                        // Name matching is case-sensitive, so "customer" does not find Customer.
                        if (string.Equals(collection[i].Name, name, StringComparison.Ordinal))
                        {
                            found = true;
                            current = collection[i];
                            break;
                        }
                    }
                    if (found)
                        break;
                }
                if (!found)
                    return null;
                index++;
            }
            return current;
        }

        public RuleRepositoryDefBase LookupItem(string name)
        {
            return LookupItemReturnNull(name);
        }

        /// <summary>
        /// Adds the item or replaces an entry with the same Guid, with no Guid re-keying.
        /// </summary>
        internal void EnsureItemAddedToLookup(RuleRepositoryDefBase item)
        {
            _itemGuidsLookup[item.Guid] = item;
        }

        internal void RemoveItemFromLookup(RuleRepositoryDefBase item)
        {
            _itemGuidsLookup.Remove(item.Guid);
        }

        #endregion Item lookup

		#region Children

		/// <summary>
		/// Returns the four root containers in a fixed order.
		/// </summary>
		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] {DataElementsRoot, EndPointsRoot, SchemasRoot, RuleSetsRoot};
		}

		#endregion Children


		#region Import/Export of internal Schema

		/// <summary>
		/// Sets the currently selected authoring item.  This sets the state of the RuleApplicationDef.
		/// </summary>
		/// <param name="item"></param>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public void SetSelectedAuthoringItem(RuleRepositoryDefBase item)
		{
			AuthoringSettings.SelectedAuthoringItemGuid = item.Guid;
		}

		/// <summary>
		/// Falls back in order: the stored selected item, the first entity, and then the
		/// application itself, so the result is never null.
		/// </summary>
		public RuleRepositoryDefBase GetSelectedAuthoringItem() {
			RuleRepositoryDefBase ret = LookupItemReturnNull(AuthoringSettings.SelectedAuthoringItemGuid);
			if (ret != null)
				return ret;
			// A stored Guid that no longer resolves falls through to the first entity.
			if (Entities.Count > 0)
				return Entities[0];
			return this;
        }

        /// <summary>
        /// True when any assembly endpoint has its schema activated.
        /// </summary>
        public bool UsesObjectState()
        {
            return EndPoints.OfType<AssemblyDef>().Any(assemblyDef => assemblyDef.SchemaIsActivated);
        }

		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
        public StringCollection ExportInternalSchemaToXsd(FileInfo targetXsd, bool useSeq)
        {
            XmlSchemaExport xsdExport = new XmlSchemaExport();
            return xsdExport.ExportInternalSchemaToXsd(this, targetXsd, useSeq);
        }

		#endregion

		#region IDisposible Methods

		public void Dispose()
		{
		}

		#endregion IDisposible Methods

		#region Name Resolution
		/// <summary>
		/// Resolves a name path to an entity or to a def inside one; the first name after an
		/// optional application prefix is always treated as an entity name.
		/// </summary>
		RuleRepositoryDefBase INameResolver.FindDef(string[] names, int startIndex) {
			if (null == names || names.Length == 0 || startIndex >= names.Length)
				return null;

			// Some methods which assume first name is always entity will include application name in the segments
			// 'the right way' to fix that is to not assume that the first in the list is an entity,
			// but since I cant tell how prevalent of a problem this is, I am not changing that assumption
			// so we will work around that,
			// by skipping an app name at the start of names, if it includes the application name
			if (string.Equals(names[0], Name, StringComparison.Ordinal)) {
				// A path made only of the application name resolves to the application itself.
				if (names.Length == 1) // don't resolve things to the application
					return this;
				// After the application name, resolution always starts at index 1, whatever
				// startIndex was passed.
				startIndex = 1;
			}

			// A name that is not an entity gives null here, and null is returned.
			EntityDef entityDef = Entities[names[startIndex]];
            RuleRepositoryDefBase ret = entityDef;
			INameResolver nameResolver = null;
			if (null != entityDef)
				nameResolver = entityDef;

			startIndex++;
			// The rest of the path is delegated to the entity: ["MyApp", "Customer", "Address"]
			// finds Customer, then calls Customer's FindDef with startIndex 2.
			if (null != nameResolver && startIndex < names.Length) {
				ret = nameResolver.FindDef(names, startIndex);
            }

            return ret;
        }
        #endregion Name Resolution

        #region Copy Methods

        /// <summary>
        /// Creates a copy of the given rule application as a RuleApplicationDef (i.e., not as a <c>RuleApplication</c> instance).  Does not copy any <c>RuleEngineModel</c> context of the original.
        /// </summary>
        [TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
        public static RuleApplicationDef CopyExcludingSyntax(RuleApplicationDef original) {
            // A null original gives null instead of an exception.
            if (null == original) {
                return null;
            }
            var ret = (RuleApplicationDef)original.Copy();
		    // The copy goes through the upgrader load first, then a prune-syntax refactor passes
		    // through every child collection of the copy.
		    ret.HandleRuleRefactor(new PruneSyntaxRefactorEventArgs());
            return ret;
        }

		#endregion Copy Methods

		#region IContainsVocabulary Implementation

		public VocabularyDef Vocabulary
		{
			get { return _vocabulary; }
			set
			{
				_vocabulary = value;
				if (_vocabulary == null) return;
				// The vocabulary's parent is cleared before it is set to this application.
				// Assigning null stores null and skips both calls.
				_vocabulary.SetParent(null);
				_vocabulary.SetParent(this);
			}
		}

        #endregion IContainsVocabulary Implementation

        #region IContainsUdfs Implementation

		private UdfLibraryDefCollection _udflibraries;
        public UdfLibraryDefCollection UdfLibraries
        {
			// Lazily created with this application as owner; an assigned collection has its parent
			// re-pointed.
			get { return _udflibraries ?? (_udflibraries = new UdfLibraryDefCollection(this)); }
			set {
				_udflibraries = value;
				if (null != _udflibraries)
					_udflibraries._itemParent = this;
			}
		}
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UdfLibrariesSpecified {
			get { return _udflibraries != null && _udflibraries.Count > 0; }
			set { ;}
		}

		#endregion IContainsUdfs Implementation

		#region Vocabulary Xml Methods

		[XmlIgnore]
	    [EditorBrowsable(EditorBrowsableState.Never)]
	    public bool VocabularySpecified
		{
			// An empty vocabulary is treated like a missing one and is not written.
			get { return _vocabulary != null && !_vocabulary.IsEmpty; }
			set { ;}
		}

		#endregion Vocabulary Xml Methods

        #region History
		[ModelProperty]
		public SecurityPermissionCollection SchemaSecurityPermissions {
			get {
				// Lazily created with this application as its parent; the setter sets the parent
				// on the assigned collection.
				return _schemaSecurityPermissions ?? (_schemaSecurityPermissions = new SecurityPermissionCollection(this));
			}
			set { _schemaSecurityPermissions = value; _schemaSecurityPermissions.Parent = this; }
		}
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool SchemaSecurityPermissionsSpecified {
			get { return _schemaSecurityPermissions != null && _schemaSecurityPermissions.Count > 0; }
            set { ;}
		}

		/// <summary>
		/// Lists the two permissions that apply to schema editing, in a fixed order.
		/// </summary>
		public RuleUserRolePermissions[] SchemaRelevantPermissions {
			get {
				List<RuleUserRolePermissions> list = new List<RuleUserRolePermissions>();
				list.Add(RuleUserRolePermissions.AdministerDefs);
				list.Add(RuleUserRolePermissions.ModifyDefSchemas);
				return list.ToArray();
			}
		}
		/// <summary>
		/// True when the schema permissions contain an entry for this permission and role.
		/// </summary>
		internal bool SchemaHasPermission(RuleUserRolePermissions permission, string roleName) {
			return null != this.SchemaSecurityPermissions.FindPermission(permission, roleName);
		}

		[XmlAttribute] 
		public DateTime LastValidateDateTimeUtc
		{
			get { return _lastValidateDateTimeUtc; }
			set { _lastValidateDateTimeUtc = value; }
		}
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool LastValidateDateTimeUtcSpecified {
			// The attribute is written only after a successful Validate has changed it from
			// DateTime.MinValue.
			get { return LastValidateDateTimeUtc != LastValidateDateTimeUtcDefault; }
			set { ; }
		}
        #endregion
		/// <summary>
		/// Calls the action on every hint-table holder: each entity's rule sets, then each entity's
		/// fields at every depth, and finally the independent rule sets.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void VisitHintTableOwnerContainers(Action<IContainsIHaveHintTables> action) {
			foreach (EntityDef entity in this.Entities) {
				// The true argument widens the entity rule-set search; the independent rule sets
				// are visited separately below.
				foreach (RuleSetDef rule in entity.GetAllRuleSets(true)) {
					action.Invoke(rule);
				}
				// Fields are visited depth-first: a field comes before its own sub-fields, which
				// come before the next field.
				VisitHintTableOwnerContainers(entity, action);
			}

			// Independent rule sets are visited last, after all entities.
			foreach (var ruleSetDef in GetAllRuleSets()) {
				action.Invoke(ruleSetDef);
			}
		}

		/// <summary>
		/// A null container ends the recursion, so a field with no sub-fields adds nothing.
		/// </summary>
		private static void VisitHintTableOwnerContainers(IContainsFields fieldContainer, Action<IContainsIHaveHintTables> action) {
			if (fieldContainer == null)
				return;
			foreach (var field in fieldContainer.Fields) {
				action.Invoke(field);
				VisitHintTableOwnerContainers(field, action);
			}
		}

		/// <summary>
		/// Returns the application name and the unique names of the defs in the collections that the filter delegates apply to.
		/// </summary>
		/// <param name="rootCollectionPredicate"></param>
		/// <param name="defPredicate"></param>
		internal HashSet<string> GetUniqueRootDefNames(Func<RuleRepositoryDefCollection, bool> rootCollectionPredicate, Func<RuleRepositoryDefBase, bool> defPredicate) {
			// A HashSet drops repeated names, and its default comparer treats names that differ
			// only in case as different.
			var uniqueItems = new HashSet<string>();
			// The application name is always in the result, even when no collection matches.
			uniqueItems.Add(this.Name);
			foreach (RuleRepositoryDefBase item in
				GetAllChildCollections().Where(rootCollectionPredicate)
				.SelectMany(collection => collection.Cast<RuleRepositoryDefBase>().Where(defPredicate))) {
					uniqueItems.Add(item.Name);
			}
			return uniqueItems;
		}

		public override bool AttributesSpecified {
			get {
				// The attributes element is also written when decisions exist or the version grid
				// sort order is to be persisted, even with no ordinary attributes. Reading
				// VersionGridSortOrderSettings creates it if it is missing.
				return base.AttributesSpecified || (_decisions != null && _decisions.Count > 0) || VersionGridSortOrderSettings.PersistVersionGridSortOrder;
			}
		}

		#region decisions

		/// <summary>
		/// Excluded from direct XML serialization. Lazily created with this application as owner,
		/// and an assigned collection has its parent re-pointed.
		/// </summary>
		[XmlIgnore]
		public DefCollection<DecisionDef> Decisions {
			get { return _decisions ?? (_decisions = new DefCollection<DecisionDef>(this)); }
			set {
				_decisions = value;
				if (null != _decisions)
					_decisions._itemParent = this;
			}
		}
		#endregion decisions
	}
}
