/*
 * Holds the in-memory model of a rule application: a root info that owns typed child collections
 * (data types, CLR types, UDF libraries, categories, data infos, external assemblies, errors,
 * warnings and schema end points), a holder for the built-in system data type infos, and the
 * member collection of a category. The provider comes in through SetInfoProvider, which stores it
 * and then builds the child collections, so those collections are null until that call.
 * InitializeNewInfo creates the source-def lookup that CreateSourceDefInfo and GetSourceDefInfo
 * use, so it must run before either of them. Interface members hand out read-only wrappers, while
 * lookups scan the collections by name or source-def guid. Dotted ruleset paths are resolved by
 * walking fields recursively, and a nested debug helper renders containers and errors as text
 * tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;
using IxbeLix.Common;
using IxbeLix.Common.Configuration;
using IxbeLix.Internal;
using IxbeLix.Repository;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Platforms;
using IxbeLix.Runtime;
using IxbeLix.Repository.Serialization;
#pragma warning disable 1591
namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Root info of a rule application. The public properties expose the mutable child collections,
    /// while the explicit IRuleApplicationInfo members expose only their read-only views.
    /// </summary>
    internal class RuleApplicationInfo : IInfo, Info, IDefInfo, IRequiresInfoProvider, IRuleApplicationInfo, IBuildableInfo, IBuildErrorOwner, IVisualDisplayInfo, IInitializeNewInfo
    {
        /// <summary>
        /// Set only by SetInfoProvider. It is used to create new infos, save changes, fetch infos
        /// by id and build eval infos.
        /// </summary>
        protected IRuleAppInfoProvider _provider;

        /// <summary>
        /// Each collection is created in Initialize with this info as its parent. Until then the
        /// collection and its property are null.
        /// </summary>
        RuleApplicationInfoDataTypesCollection _dataTypes;
        RuleApplicationInfoCLRTypesCollection _cLRTypes;
        RuleApplicationInfoUdfLibrariesCollection _udfLibraries;
        RuleApplicationInfoCategoriesCollection _categories;
        RuleApplicationInfoDataInfosCollection _dataInfos;
        RuleApplicationInfoExternalAssembliesCollection _externalAssemblies;
        RuleApplicationInfoErrorsCollection _errors;
        RuleApplicationInfoWarningsCollection _warnings;
        RuleApplicationInfoSchemaEndPointXmlInfosCollection _schemaEndPointXmlInfos;

        public bool Skip_The_Consumption_Sort;

        /// <summary>
        /// Runs from SetInfoProvider after _provider is assigned, so a collection constructor that
        /// reads the parent's Provider already sees it. Each call replaces every collection with a
        /// new empty one.
        /// </summary>
        protected virtual void Initialize()
        {
            _dataTypes = new RuleApplicationInfoDataTypesCollection(this);
            _cLRTypes = new RuleApplicationInfoCLRTypesCollection(this);
            _udfLibraries = new RuleApplicationInfoUdfLibrariesCollection(this);
            _categories = new RuleApplicationInfoCategoriesCollection(this);
            _dataInfos = new RuleApplicationInfoDataInfosCollection(this);
            _externalAssemblies = new RuleApplicationInfoExternalAssembliesCollection(this);
            _errors = new RuleApplicationInfoErrorsCollection(this);
            _warnings = new RuleApplicationInfoWarningsCollection(this);
            _schemaEndPointXmlInfos = new RuleApplicationInfoSchemaEndPointXmlInfosCollection(this);
        }

        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
        }

        public int InfoId { get; set; }

        /// <summary>
        /// Maps a def guid to the SourceDefInfo created for it. It exists only after
        /// InitializeNewInfo has run.
        /// </summary>
        private Dictionary<Guid, SourceDefInfo> _sourceDefInfoLookup;

        public Guid SourceDefGuid
        {
            // Gives Guid.Empty when no SourceDefInfo has been attached yet.
            get { return SourceDefInfo != null ? SourceDefInfo.SourceDefGuid : Guid.Empty; }
        }

        void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
        {
            SourceDefInfo = sourceDefInfo;
        }

        public SourceDefInfo SourceDefInfo { get; set; }

        /// <summary>
        /// Assigning a provider also rebuilds all child collections, so calling this a second time
        /// discards everything they held.
        /// </summary>
        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            this._provider = provider;
            Initialize();
        }

        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }

        #region IRuleApplicationInfo members

        /// <summary>
        /// The interface hands out ReadOnly wrappers, so callers that only see IRuleApplicationInfo
        /// cannot add or remove members.
        /// </summary>
        IRuleApplicationInfoDataTypesCollection IRuleApplicationInfo.DataTypes => DataTypes.ReadOnly;
        IRuleApplicationInfoCLRTypesCollection IRuleApplicationInfo.CLRTypes => CLRTypes.ReadOnly;
        IRuleApplicationInfoUdfLibrariesCollection IRuleApplicationInfo.UdfLibraries => UdfLibraries.ReadOnly;
        IRuleApplicationInfoCategoriesCollection IRuleApplicationInfo.Categories => Categories.ReadOnly;
        IRuleApplicationInfoDataInfosCollection IRuleApplicationInfo.DataInfos => DataInfos.ReadOnly;
        IRuleApplicationInfoExternalAssembliesCollection IRuleApplicationInfo.ExternalAssemblies => ExternalAssemblies.ReadOnly;
        IVersionSelectionFormulasInfo IRuleApplicationInfo.VersionSelectionFormulas => VersionSelectionFormulas;
        IRuleApplicationInfoErrorsCollection IRuleApplicationInfo.Errors => Errors.ReadOnly;
        IRuleApplicationInfoWarningsCollection IRuleApplicationInfo.Warnings => Warnings.ReadOnly;

        ISourceDefInfo IRuleApplicationInfo.SourceDefInfo
        {
            get { return SourceDefInfo; }
        }

        #endregion

        #region IRuleApplicationDef runtime members
        public string Name { get; set; }
        public Guid RuleApplicationInfoUniqueId { get; set; }
        public string TrackingKey { get; set; }

        public RuleApplicationInfoDataTypesCollection DataTypes
        {
            get { return _dataTypes; }
        }

        /// <summary>
        /// The _HasMembers flags here are plain settable properties. Nothing in this class updates
        /// them when a collection changes.
        /// </summary>
        public bool DataTypes_HasMembers { get; set; }

        public SystemDataTypesInfo SystemDataTypeInfos { get; set; }
        public RuleApplicationInfoCLRTypesCollection CLRTypes
        {
            get { return _cLRTypes; }
        }

        public bool CLRTypes_HasMembers { get; set; }

        public RuleApplicationInfoUdfLibrariesCollection UdfLibraries
        {
            get { return _udfLibraries; }
        }

        public bool UdfLibraries_HasMembers { get; set; }

        public RuleApplicationInfoCategoriesCollection Categories
        {
            get { return _categories; }
        }

        public bool Categories_HasMembers { get; set; }

        public RuleApplicationInfoDataInfosCollection DataInfos
        {
            get { return _dataInfos; }
        }

        public bool DataInfos_HasMembers { get; set; }

        public RuleApplicationInfoExternalAssembliesCollection ExternalAssemblies
        {
            get { return _externalAssemblies; }
        }

        public bool ExternalAssemblies_HasMembers { get; set; }

        public VersionSelectionFormulasInfo VersionSelectionFormulas { get; set; }

        public RuleApplicationInfoErrorsCollection Errors
        {
            get { return _errors; }
        }

        public bool Errors_HasMembers { get; set; }

        public RuleApplicationInfoWarningsCollection Warnings
        {
            get { return _warnings; }
        }

        public bool Warnings_HasMembers { get; set; }

        public VocabularyInfo Vocabulary { get; set; }

        public TimeSpan ExecutionTimeout { get; set; }

        public long MaxCycleCount { get; set; }

        public bool EnableXsdValidationOnInternalSchema { get; set; }

        public RuleApplicationInfoSchemaEndPointXmlInfosCollection SchemaEndPointXmlInfos
        {
            get { return _schemaEndPointXmlInfos; }
        }

        public bool SchemaEndPointXmlInfos_HasMembers { get; set; }

        public RuntimeErrorHandlingPolicy RuntimeErrorHandlingPolicy { get; set; }
        #endregion
        /// <summary>
        /// Creates an empty source-def lookup and does nothing else. The provider passed in is not
        /// used here.
        /// </summary>
        void IInitializeNewInfo.InitializeNewInfo(IRuleAppInfoProvider ruleAppInfoProvider)
        {
            this._sourceDefInfoLookup = new Dictionary<Guid, SourceDefInfo>();
        }

        bool IVisualDisplayInfo.SupportsTraceEvaluationDetail => false;
        string IVisualDisplayInfo.TreeIconName => "RuleApplication";
        /// <summary>
        /// Build errors owned by this info are tagged with its source-def guid, and Name is given
        /// as both the full and the local name.
        /// </summary>
        Guid IBuildErrorOwner.GetBuildErrorOwnerDefGuid()
        {
            return SourceDefGuid;
        }
        string IBuildErrorOwner.GetBuildErrorOwnerFullName()
        {
            return Name;
        }
        string IBuildErrorOwner.GetBuildErrorOwnerLocalName()
        {
            return Name;
        }

        /// <summary>
        /// Registers a new SourceDefInfo under defGuid. A guid that is already registered throws a
        /// BuildException carrying the guid in its message, so the same guid passed twice fails on
        /// the second call. Requires InitializeNewInfo to have created the lookup.
        /// </summary>
        public SourceDefInfo CreateSourceDefInfo(Guid defGuid)
        {
            SourceDefInfo info;
            if (_sourceDefInfoLookup.ContainsKey(defGuid))
            {
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Duplicate source def guid: " + defGuid));
            }

            info = this.Provider.NewInfo<SourceDefInfo>();
            info.SourceDefGuid = defGuid;
            _sourceDefInfoLookup.Add(defGuid, info);
            return info;
        }

        /// <summary>
        /// Returns the SourceDefInfo that CreateSourceDefInfo registered, or null when the guid is
        /// unknown.
        /// </summary>
        public SourceDefInfo GetSourceDefInfo(Guid defGuid)
        {
            SourceDefInfo result = null;

            if (_sourceDefInfoLookup.TryGetValue(defGuid, out result))
            {
                return result;
            }

            return null;
        }


        #region IHasEvalInfoCache Members

        EvalInfoCache _evalInfoCache;
        /// <summary>
        /// The cache is created on first read and the same instance is returned on every later
        /// read.
        /// </summary>
        public EvalInfoCache EvalInfoCache
        {
            get
            {
                if (_evalInfoCache == null)
                    _evalInfoCache = new EvalInfoCache();

                return _evalInfoCache;
            }
        }
        #endregion

        #region Client Member Queries
        #region Internal
        /// <summary>
        /// The builder-side log object. The interface property below exposes only its text.
        /// </summary>
        BuildLog _buildLog = new BuildLog();

        internal BuildLog BuildLog
        {
            get { return _buildLog; }
        }

        string IRuleApplicationInfo.BuildLog
        {
            get
            {
                return _buildLog.ToString();
            }
        }

        public bool HasEvalExpressions { get; set; }

        /// <summary>
        /// Delegates to BuildEngine with this info's provider and the given context container.
        /// </summary>
        public IEvalInfo MakeEvalInfoForExpression(
            IContainerInfo context
            , string expression
            , PlatformValidation platform
            )
        {
            return
                BuildEngine.BuildEvalInfoForEvalExpression(
                    this._provider
                    , context
                    , expression
                    );
        }

        /// <summary>
        /// Reads the live Errors collection, so the value changes as errors are added or removed.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return Errors.Any();
            }
        }

        #endregion External

        #endregion

        public IRuleAppInfoProvider InfoDataProvider
        {
            get { return this._provider; }
        }

        /// <summary>
        /// Returns the first category whose name matches exactly (ordinal, case-sensitive), or
        /// null. The explicit interface version below does the same search.
        /// </summary>
        public CategoryInfo GetCategory(string name)
        {
            return Categories.FirstOrDefault(item => item.CategoryName == name);
        }

        ICategoryInfo IRuleApplicationInfo.GetCategory(string name)
        {
            return Categories.FirstOrDefault(item => item.CategoryName == name);
        }

        public ContainerInfo GetEntityByName(string name)
        {
            return DataTypes.Entities.FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// Takes only data types that are both marked ValueClass.Collection and actually
        /// CollectionInfo. It returns the first one whose member type equals itemDataType under ==,
        /// or null.
        /// </summary>
        public CollectionInfo GetArrayDataTypeByMemberType(DataTypeInfo itemDataType)
        {
            return DataTypes.Where(info => info.ValueClass == ValueClass.Collection && info is CollectionInfo).Cast<CollectionInfo>().FirstOrDefault(item => item.MemberDataType == itemDataType);
        }

        public ContainerInfo GetIndependentRuleSetByName(string name)
        {
            return DataTypes.IndependentRuleSets.FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// Searches the assemblies in collection order, and the first assembly that knows the alias
        /// wins. Gives null if none does.
        /// </summary>
        public ExternalClassInfo GetExternalClassByAlias(string alias)
        {
            foreach (ExternalAssemblyInfo assem in ExternalAssemblies)
            {
                ExternalClassInfo exclass;
                if (assem.TryGetClassByAlias(alias, out exclass))
                {
                    return exclass;
                }
            }
            return null;
        }

        /// <summary>
        /// Works like the alias search but matches on the full CLR type name.
        /// </summary>
        public ExternalClassInfo GetExternalClassByTypeFullName(string typeFullName)
        {
            foreach (ExternalAssemblyInfo assem in ExternalAssemblies)
            {
                ExternalClassInfo exclass;
                if (assem.TryGetClassByTypeFullName(typeFullName, out exclass))
                {
                    return exclass;
                }
            }
            return null;
        }

        public List<ContainerInfo> Containers
        {
            get { return DataTypes.Containers; }
        }

        /// <summary>
        /// Both the def and the info-by-id lookup below are answered by the provider, not by this
        /// info's own collections.
        /// </summary>
        RuleApplicationDef IRuleApplicationInfo.GetRuleApplicationDef()
        {
            return _provider.GetRuleApplicationDef();
        }

        IEnumerable<string> IRuleApplicationInfo.GetExternalAssemblyNames()
        {
            yield break;
        }

        IInfo IRuleApplicationInfo.GetInfoById(int infoId)
        {
            return _provider.GetInfo<IInfo>(infoId);
        }

        /// <summary>
        /// Unlike GetIndependentRuleSetByName, this scans all Containers and filters on
        /// ValueClass.IndependentRuleset together with an exact name match.
        /// </summary>
        IContainerInfo IRuleApplicationInfo.GetIndependentRuleset(string name)
        {
            return Containers.FirstOrDefault(item => item.ValueClass == ValueClass.IndependentRuleset && item.Name == name);
        }

        IContainerInfo IRuleApplicationInfo.GetEntity(string name)
        {
            return GetEntityByName(name);
        }

        public ContainerInfo GetEntityBySourceDef(Guid sourceDefId)
        {
            return DataTypes.Entities.Where(info => info.SourceDefGuid == sourceDefId).FirstOrDefault();
        }

        public ContainerInfo GetIndependentRulesetBySourceDef(Guid sourceDefId)
        {
            return DataTypes.IndependentRuleSets.Where(info => info.SourceDefGuid == sourceDefId).FirstOrDefault();
        }

        public ContainerInfo GetDecisionBySourceDef(Guid sourceDefId)
        {
            return DataTypes.Decisions.Where(info => info.SourceDefGuid == sourceDefId).FirstOrDefault();
        }

        public ContainerInfo GetDecisionByName(string name)
        {
            return DataTypes.Decisions.FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// Builds a new accessor over this info on every read.
        /// </summary>
        public DataTypesAccessor SystemDataTypes
        {
            get
            {
                return new DataTypesAccessor(this);
            }
        }

        internal void SaveChanges()
        {
            _provider.SaveChanges();
        }

        /// <summary>
        /// Builds entities first, then independent rulesets, then decisions, each through the
        /// shared task frame.
        /// </summary>
        public void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            foreach (ContainerInfo info in DataTypes.Entities)
            {
                engine.BuildInfo(taskFrame, info);
            }
            foreach (ContainerInfo info in DataTypes.IndependentRuleSets)
            {
                engine.BuildInfo(taskFrame, info);
            }
            foreach (ContainerInfo info in DataTypes.Decisions)
            {
                engine.BuildInfo(taskFrame, info);
            }
        }

        /// <summary>
        /// For example an info named Claims prints as "(RuleApplicationInfo)Claims".
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0}){1}", this.GetType().Name, this.Name);
        }

        IContainerInfo IRuleApplicationInfo.GetContainerByName(string name)
        {
            return DataTypes.Containers.FirstOrDefault(container => container.Name == name);
        }

        public ISchemaEndPointXmlInfo GetSchemaEndPointXmlInfo(string name)
        {
            return SchemaEndPointXmlInfos.FirstOrDefault(endPoint => endPoint.EndPointName == name);
        }

        #region Ruleset Resolution

        /// <summary>
        /// An absolute path starts with an entity name and ends with a ruleset name. For
        /// "Policy.Driver.Vehicle.Rate" the ruleset is "Rate", the entity is "Policy" and the field
        /// steps are ["Driver","Vehicle"]. A path with no dot never resolves and returns false.
        /// Only the whole path is trimmed, not each segment.
        /// </summary>
        public bool TryResolveToRulesetInfoByAbsolutePattern(string ruleSetPath, out RuleSetInfo ruleSetInfo)
        {
            var pathParts = ruleSetPath.Trim().Split('.').ToList();

            if (pathParts.Count > 1)
            {
                string ruleSetName = pathParts[pathParts.Count - 1];
                pathParts.RemoveAt(pathParts.Count - 1);

                string entityName = pathParts[0];
                pathParts.RemoveAt(0);

                ContainerInfo entity = GetEntityByName(entityName);

                if (entity != null)
                {
                    // Candidates come lazily from the recursive walk. The first container holding
                    // a RuleSetInfo with the wanted name wins, and the walk stops there.
                    foreach (ContainerInfo ruleSetContainer in GetPossibleRulesetContainersFromPathSteps(entity, pathParts))
                    {
                        LogicInfo logic = ruleSetContainer.ChildLogic.FirstOrDefault(info => info is RuleSetInfo && info.Name == ruleSetName);

                        if (logic != null)
                        {
                            ruleSetInfo = (RuleSetInfo)logic;
                            return true;
                        }
                    }
                }
            }

            ruleSetInfo = null;
            return false;
        }

        /// <summary>
        /// Same as the absolute form, except the walk starts at relativeToContainer with no entity
        /// segment. A bare name such as "Rate" leaves the step list empty, so only
        /// relativeToContainer itself is searched.
        /// </summary>
        internal bool TryResolveToRulesetInfoByRelativePattern(string ruleSetPath, ContainerInfo relativeToContainer, out RuleSetInfo ruleSetInfo)
        {
            var pathParts = ruleSetPath.Trim().Split('.').ToList();

            string ruleSetName = pathParts[pathParts.Count - 1];
            pathParts.RemoveAt(pathParts.Count - 1);

            foreach (ContainerInfo ruleSetContainer in GetPossibleRulesetContainersFromPathSteps(relativeToContainer, pathParts))
            {
                LogicInfo logic = ruleSetContainer.ChildLogic.FirstOrDefault(info => info is RuleSetInfo && info.Name == ruleSetName);

                if (logic != null)
                {
                    ruleSetInfo = (RuleSetInfo)logic;
                    return true;
                }
            }

            ruleSetInfo = null;
            return false;
        }

        /// <summary>
        /// Yields every container reachable from fromContainer by following the steps as field
        /// names. At each level it looks for resolvable names that are FieldInfos whose StepName
        /// equals the first step, then recurses with the remaining steps. An empty step list yields
        /// fromContainer itself. One path can yield several containers when fields share a step
        /// name or a field has more than one route.
        /// </summary>
        static IEnumerable<ContainerInfo> GetPossibleRulesetContainersFromPathSteps(ContainerInfo fromContainer, List<string> steps)
        {
            if (steps.Count == 0)
            {
                yield return fromContainer;
            }
            else
            {
                string firstStep = steps[0];
                // A copy is made so the caller's list, and sibling branches at this level, keep
                // their steps intact.
                List<string> remainingParts = new List<string>(steps);
                remainingParts.RemoveAt(0);

                // A new visited set is made for each level and handed to GetResolvableNames for
                // that container only.
                InfoHashSet visitedInfos = new InfoHashSet();

                foreach (ResolvableNamePath resolvableNamePath in fromContainer.GetResolvableNames(visitedInfos, false, null))
                {
                    if (resolvableNamePath.Info is FieldInfo && resolvableNamePath.StepName == firstStep)
                    {
                        FieldInfo fieldInfo = (FieldInfo) resolvableNamePath.Info;

                        // The three routes below are checked independently. A field with a context
                        // container and a container data type contributes candidates from both,
                        // with the context container's candidates first.
                        if (fieldInfo.HasContextContainer)
                        {
                            var cc = fieldInfo.ContextContainerInfo;

                            foreach (var ruleSetContainer in GetPossibleRulesetContainersFromPathSteps(cc, remainingParts))
                            {
                                yield return ruleSetContainer;
                            }
                        }

                        if (fieldInfo.DataType.IsContainer)
                        {
                            var childContainerFieldInfo = fieldInfo.DataType.ToContainerInfo();

                            foreach (var ruleSetContainer in GetPossibleRulesetContainersFromPathSteps(childContainerFieldInfo, remainingParts))
                            {
                                yield return ruleSetContainer;
                            }
                        }

                        // For a collection field only a container member type is followed. For
                        // "Policy.Drivers.Rate", where Drivers is a collection of Driver, the walk
                        // continues into Driver.
                        if (fieldInfo.DataType.IsCollection)
                        {
                            var col = fieldInfo.DataType.ToCollectionInfo();

                            if (col.MemberDataType.IsContainer)
                            {
                                var c = col.MemberDataType.ToContainerInfo();

                                foreach (var ruleSetContainer in GetPossibleRulesetContainersFromPathSteps(c, remainingParts))
                                {
                                    yield return ruleSetContainer;
                                }
                            }
                        }
                    }
                }
            }

            yield break;
        }

        #endregion // Ruleset Resolution

        #region Internal use only

        /// <summary>
        /// Counter behind generated value names. It starts at zero, so the first name is
        /// "prefix_1".
        /// </summary>
        int _nextUniqueValueName;

        internal string GetNextUniqueValueName(string prefix)
        {
            // Interlocked.Increment gives each caller a distinct number even under concurrent
            // calls. With prefix "tmp", successive calls return "tmp_1", "tmp_2" and so on.
            int thisAttempt = Interlocked.Increment(ref _nextUniqueValueName);
            return string.Format("{0}_{1}", prefix, thisAttempt);
        }

        #endregion

        /// <summary>
        /// Null means not yet computed. Once set, the result is kept even if refresh infos are
        /// added later.
        /// </summary>
        bool? _refreshesFields = null;
        
        public bool RefreshesFields
        {
            get
            {
                if (_refreshesFields == null)
                {
                    // True when the provider holds any info of any of the three refresh kinds.
                    _refreshesFields = InfoDataProvider.GetInfos<IRefreshExternalValueEvalInfo>().Any() ||
                                       InfoDataProvider.GetInfos<IRefreshAllExternalValuesEvalInfo>().Any() ||
                                       InfoDataProvider.GetInfos<IRefreshFieldsActionInfo>().Any();
                }

                return _refreshesFields.Value;
            }
        }

        public IEnumerable<IContainerInfo> GetContainerInfos()
        {
            return this.Containers;
        }

        public IContainerInfo GetDecision(string name)
        {
            // Exact ordinal match on the decision name, returning the first match or null.
            return DataTypes.Decisions.FirstOrDefault(item => item.Name.Equals(name, StringComparison.Ordinal));
        }

        /// <summary>
        /// Debug helper around one rule application. A new instance is made on each read of Debug,
        /// and it holds no state beyond the app reference.
        /// </summary>
        internal class RuleApplicationInfoDebug
        {
            private RuleApplicationInfo _ruleAppInfo;
            internal RuleApplicationInfoDebug(RuleApplicationInfo ruleAppInfo)
            {
                _ruleAppInfo = ruleAppInfo;
            }

            internal string BuildLog
            {
                get
                {
                    return _ruleAppInfo.BuildLog.ToString();
                }
            }

            internal string ErrorsDebugTable
            {
                // Reads the provider's HasErrors and Errors rather than this info's Errors
                // collection. It writes one table row per error, and adds the Aspect and
                // SystemMessage cells only when they are not blank.
                get
                {
                    string debugStr;
                    if (!_ruleAppInfo._provider.HasErrors)
                    {
                        debugStr = "No errors on rule app " + _ruleAppInfo.Name;
                    }
                    else
                    {
                        var table = new FormattedTextTable();
                        foreach (BuildErrorInfo buildErrorInfo in _ruleAppInfo._provider.Errors)
                        {
                            var compileError = buildErrorInfo.ToCompileError();
                            table.AddRow();
                            table.AddCell("Code", compileError.AuthoringErrorCode.ToString());
                            table.AddCell("Type", compileError.AuthoringElementTypeName);
                            table.AddCell("Path", compileError.SourceDefPath);
                            if (!string.IsNullOrWhiteSpace(compileError.SourceDefAspect))
                                table.AddCell("Aspect", "{0}", compileError.SourceDefAspect);
                            table.AddCell("Message", compileError.Message);
                            table.AddCell("SourceDefGuid", compileError.SourceDefGuid);
                            if (!string.IsNullOrWhiteSpace(compileError.SystemMessage))
                                table.AddCell("SystemMessage", compileError.SystemMessage);
                            table.AddCell("ToString()", compileError.ToString());
                        }
                        debugStr = table.ToString();
                    }
                    return debugStr;
                }
            }

            /// <summary>
            /// Because of the Conditional attribute, calls to this method are dropped from callers
            /// compiled without DEBUG.
            /// </summary>
            [Conditional("DEBUG")]
            internal void DumpErrorsToDebug()
            {
                BuildEngine.WriteToDebug(ErrorsDebugTable);
            }

            /// <summary>
            /// Writes one row per container that passes IncludeContainerInDebugDumps, showing id,
            /// name, type, collection flags, full name and function id.
            /// </summary>
            internal string ContainersDebugTable
            {
                get
                {
                    var table = new FormattedTextTable();
                    foreach (ContainerInfo containerInfo in _ruleAppInfo.Containers)
                    {
                        if (IncludeContainerInDebugDumps(containerInfo))
                        {
                            table.AddRow();
                            table.AddCell("InfoId", containerInfo.InfoId);
                            table.AddCell("Name", containerInfo.Name);
                            table.AddCell("InfoType", containerInfo.GetType().Name);
                            table.AddCell("Is Collection", containerInfo.IsCollection);
                            table.AddCell("Is Collection Member", containerInfo.IsCollectionMemberContainer);
                            table.AddCell("FullName", containerInfo.FullName);
                            table.AddCell("FunctionId", containerInfo.FunctionId);
                            table.AddCell("ToString()", containerInfo.ToString());
                        }
                    }
                    return table.ToString();
                }
            }

            /// <summary>
            /// Returns whatever BuildEngine.WriteToDebug returns for the table text.
            /// </summary>
            internal string DumpContainersTableToDebug()
            {
                return BuildEngine.WriteToDebug(ContainersDebugTable);
            }

            /// <summary>
            /// Joins each included container's execution tree text, one line per container.
            /// </summary>
            internal string ContainerExecutionTreesDebug
            {
                get
                {
                    StringBuilder allContainersDebugString = new StringBuilder();
                    foreach (ContainerInfo info in _ruleAppInfo.Containers)
                    {
                        if (IncludeContainerInDebugDumps(info))
                        {
                            allContainersDebugString.AppendLine(info.Debug.ExecutionTreeDebug);
                        }
                    }
                    return allContainersDebugString.ToString();
                }
            }

            internal string DumpContainerExecutionTreesToDebug()
            {
                return BuildEngine.WriteToDebug(ContainerExecutionTreesDebug);
            }

            /// <summary>
            /// Joins each included container's members table text, one line per container.
            /// </summary>
            internal string ContainerMembersDebugTable
            {
                get
                {
                    StringBuilder allContainersDebugString = new StringBuilder();
                    foreach (ContainerInfo info in _ruleAppInfo.Containers)
                    {
                        if (IncludeContainerInDebugDumps(info))
                        {
                            allContainersDebugString.AppendLine(info.Debug.MembersTable);
                        }
                    }
                    return allContainersDebugString.ToString();
                }
            }

            internal string DumpContainerMembersTableToDebug()
            {
                return BuildEngine.WriteToDebug(ContainerMembersDebugTable);
            }

            /// <summary>
            /// Joins each included container's execution ring text, one line per container.
            /// </summary>
            internal string ContainerExecutionRingsDebug
            {
                get
                {
                    StringBuilder allContainersDebugString = new StringBuilder();
                    foreach (ContainerInfo info in _ruleAppInfo.Containers)
                    {
                        if (IncludeContainerInDebugDumps(info))
                        {
                            allContainersDebugString.AppendLine(info.Debug.ExecutionRingDebug);
                        }
                    }

                    return allContainersDebugString.ToString();
                }
            }

            internal string DumpContainerExecutionRingsToDebug()
            {
                return BuildEngine.WriteToDebug(ContainerExecutionRingsDebug);
            }

            /// <summary>
            /// Leaves out the built-in agenda, notification and validation containers, which must
            /// match one of the names listed exactly. Every other container is included.
            /// </summary>
            private bool IncludeContainerInDebugDumps(ContainerInfo info)
            {
                switch (info.Name)
                {
                    case "_Agenda":
                    case "_Agenda.Items":
                    case "_Notification":
                    case "_Agenda.Items.Member":
                    case "_Notification.NameValuePairs":
                    case "_NotificationState.MultiFire":
                    case "_Notification.NameValuePairs.Member":
                    case "_NotificationState.MultiFire.Member":
                    case "_NotificationState":
                    case "_NotificationState.SingleFire":
                    case "_NotificationState.SingleFire.Member":
                    case "_ValidationState":
                    case "_ValidationState.Reasons":
                    case "_ValidationState.Reasons.Member":
                        return false;
                    default:
                        return true;
                }
            }

            public object GetInfoReferenceTable()
            {
                return null;
            }
        }
        public RuleApplicationInfoDebug Debug
        {
            get
            {
                return new RuleApplicationInfoDebug(this);
            }
        }
    }


    /// <summary>
    /// Holds one info for each built-in data type, from string through null. Initialize is an empty
    /// virtual hook that runs right after the provider is set.
    /// </summary>
    internal class SystemDataTypesInfo : IRequiresInfoProvider, IInfo, Info, ISystemDataTypesInfo
    {
        protected IRuleAppInfoProvider _provider;

        protected virtual void Initialize()
        {
        }

        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
        }

        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            this._provider = provider;
            Initialize();
        }

        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }

        public int InfoId { get; set; }

        public StringDataTypeInfo StringDataType { get; set; }

        public BooleanDataTypeInfo BooleanDataType { get; set; }

        public DecimalDataTypeInfo DecimalDataType { get; set; }

        public IntegerDataTypeInfo IntegerDataType { get; set; }

        public GuidDataTypeInfo GuidDataType { get; set; }

        public ElementReferenceDataTypeInfo ElementReferenceDataType { get; set; }

        public DateDataTypeInfo DateDataType { get; set; }

        public DateTimeDataTypeInfo DateTimeDataType { get; set; }

        public ValueListDataTypeInfo ValueListDataType { get; set; }

        public QueryDataTypeInfo QueryDataType { get; set; }

        public XmlDocumentDataTypeInfo XmlDocumentDataType { get; set; }

        public TableDataTypeInfo TableDataType { get; set; }

        public NamedValueAccessorDataTypeInfo NamedValueAccessorDataType { get; set; }

        public EnumerableObjectAccessorDataTypeInfo EnumerableObjectAccessorDataType { get; set; }

        public UnknownDataTypeInfo UnknownDataType { get; set; }

        public NullDataTypeInfo NullDataType { get; set; }
    }

    /// <summary>
    /// Read-only view over a list of the category's members, handed out by
    /// CategoryInfoMembersCollection.ReadOnly.
    /// </summary>
    internal class ReadOnlyCategoryInfoMembersCollection : ReadOnlyInfoCollection<IInfo>, ICategoryInfoMembersCollection
    {
        internal ReadOnlyCategoryInfoMembersCollection(List<IInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Member collection of a category. It keeps a cached read-only copy and marks the category as
    /// having members whenever it changes.
    /// </summary>
    internal class CategoryInfoMembersCollection : InfoCollection<IInfo, IInfo>
    {
        ReadOnlyCategoryInfoMembersCollection _readOnlyCopy;

        public CategoryInfo CategoryInfo { get; private set; }

        /// <summary>
        /// Reads the category's Provider here, so the category must already have its provider when
        /// this collection is built.
        /// </summary>
        public CategoryInfoMembersCollection(CategoryInfo parentInfo) : base(parentInfo.Provider)
        {
            this.CategoryInfo = parentInfo;
        }

        /// <summary>
        /// The read-only view is built from a ToReadOnlyList snapshot on first read. It is then
        /// reused until the collection changes.
        /// </summary>
        public ReadOnlyCategoryInfoMembersCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                    _readOnlyCopy = new ReadOnlyCategoryInfoMembersCollection(this.ToReadOnlyList());

                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Any change, removals included, sets Members_HasMembers to true, and nothing here sets it
        /// back to false. The cache is cleared before the base call, so anything that call triggers
        /// that reads ReadOnly gets a rebuilt copy.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            this.CategoryInfo.Members_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
#pragma warning restore 1591
