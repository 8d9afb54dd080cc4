/*
 * Presents a container data type to the rest of the system. Explicit interface members cover child
 * views, version formulas, name resolution, execution rings, building, type compatibility, tracing
 * and right-hand element ids. Name resolution checks local members, then implicit context fields
 * and parent containers, with an InfoHashSet guarding recursion. Build checks the version
 * formulas, builds the children this container owns and seeds their ring sequences. It then resets
 * field consumption scores and finally computes CanHaveCircularReference. Ring queries share
 * ContainerExecutionRings: GetNextRingNumber steps through a lazily cached lookup table, while
 * GetItemsToExecute and GetItemsToAgenda pick the ring by number and owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Internal;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
  internal partial class ContainerInfo : DataTypeInfo, IDefInfo, IInfo, Info, IContainerInfo, IDataTypeInfo, ILogicElementsContainerInfo, ILogicalContainerInfo, ISchemaContext, IExecutableInfo, ITraceEventInfo, INamedInfo, IBuildableInfo, Builders.IBuildErrorOwner, IVisualDisplayInfo
  {
    /// <summary>
    /// Filled from Values on first access; after that the stored array is returned without
    /// rereading Values.
    /// </summary>
    private IEnumerable<IClassificationInfo> _classifications;
    private IEnumerable<IRuleSetInfo> _rulesets;
    private IEnumerable<IValueInfo> _authoredChildElements;
    /// <summary>
    /// The separate flag is needed because a null ApplyDefaults ruleset is itself a valid cached
    /// answer.
    /// </summary>
    private IRuleSetInfo _defaultsRuleSet;
    private bool _defaultsRuleSetInitialized;
    /// <summary>
    /// Built once, on the first GetNextRingNumber call.
    /// </summary>
    private Dictionary<int, int> _cachedFromRingToRingTable;

    #region IContainerInfo Interface

    ISourceDefInfo IContainerInfo.SourceDefInfo { get { return SourceDefInfo; } }
    IFieldInfo IContainerInfo.ParentContainerFieldInfo { get { return ParentContainerFieldInfo; } }
    IFieldInfo IContainerInfo.AnchoredParentCollectionField { get { return AnchoredParentCollectionField; } }
    /// <summary>
    /// The interface members hand out ReadOnly wrappers of the collections, not the collections
    /// themselves.
    /// </summary>
    IContainerInfoAnchoredParentFieldsCollection IContainerInfo.AnchoredParentFields { get { return AnchoredParentFields.ReadOnly; } }
    IContainerInfoContainerExecutionRingsCollection IContainerInfo.ContainerExecutionRings { get { return ContainerExecutionRings.ReadOnly; } }
    IContainerInfoValuesCollection IContainerInfo.Values { get { return Values.ReadOnly; } }
    IExternalClassInfo IContainerInfo.BoundClassInfo { get { return BoundClassInfo; } }
    ISchemaEndPointXmlInfo IContainerInfo.SchemaEndPointXmlInfo { get { return SchemaEndPointXmlInfo; } }
    IFieldInfo IContainerInfo.IsInvalidFieldInfo { get { return IsInvalidFieldInfo; } }

    IEnumerable<IClassificationInfo> IContainerInfo.Classifications
    {
      get
      {
        if (_classifications == null)
          _classifications = Values.OfType<IClassificationInfo>().ToArray();
        return _classifications;
      }
    }

    IEnumerable<IRuleSetInfo> IContainerInfo.RuleSets
    {
      get
      {
        // Leaves out rulesets generated from constraints and those that apply default values.
        if (_rulesets == null)
          _rulesets = Values.OfType<IRuleSetInfo>().Where(rsi => !rsi.IsFromConstraint && !rsi.IsForDefaultValues).ToArray();
        return _rulesets;
      }
    }

    IEnumerable<IValueInfo> IContainerInfo.AuthoredChildElements
    {
      get
      {
        // Authored elements are the non-system fields. AuthoredFields drops collections,
        // AuthoredCollections keeps non-calculated collections, and both refilter the cached array
        // on every call.
        if (_authoredChildElements == null)
          _authoredChildElements = Values.OfType<IFieldInfo>().Where(info => !info.IsSystemField).ToArray();
        return _authoredChildElements;
      }
    }

    IEnumerable<IValueInfo> IContainerInfo.AuthoredFields
    {
      get { return ((IContainerInfo)this).AuthoredChildElements.Where(value => !value.IsCollection); }
    }

    IEnumerable<IValueInfo> IContainerInfo.AuthoredCollections
    {
      get { return ((IContainerInfo)this).AuthoredChildElements.Where(value => value.IsCollection && !value.IsCalculatedField); }
    }

    bool IVisualDisplayInfo.SupportsTraceEvaluationDetail { get { return false; } }
    string IVisualDisplayInfo.TreeIconName
    {
      get
      {
        // "ReferencedEntity" is returned only for an authored entity that other entities
        // reference; every other case gets "Entity".
        if (IsAuthoredEntity)
        {
          if (IsReferencedByOtherEntities)
            return "ReferencedEntity";
          else
            return "Entity";
        }
        else
          return "Entity";

      }
    }

    Guid Builders.IBuildErrorOwner.GetBuildErrorOwnerDefGuid()
    {
      return SourceDefGuid;
    }

    string Builders.IBuildErrorOwner.GetBuildErrorOwnerFullName()
    {
      return FullName;
    }

    string Builders.IBuildErrorOwner.GetBuildErrorOwnerLocalName()
    {
      return Name;
    }
    #endregion

    /// <summary>
    /// Only the exact key "Logic" (LogicGroupKeys.Logic) is left out of child full names; null and
    /// every other key return true.
    /// </summary>
    bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey) { return logicGroupKey != "Logic"; }

    /// <summary>
    /// Resolution order is this container's override, then the parent container field's type, then
    /// a context container's parent field type, then the rule application's formulas. The recursive
    /// calls walk upward until one level has an override.
    /// </summary>
    public VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
    {
      if (OverriddenVersionDateExpressions != null) return OverriddenVersionDateExpressions;
      if (ParentContainerFieldInfo != null && ParentContainerFieldInfo.DataType is ILogicalContainerInfo)
      {
        var parentContainerInfo = ((ILogicalContainerInfo)(ParentContainerFieldInfo.DataType));
        return parentContainerInfo.GetVersionSelectionFormulas(engine);
      }

      if (this is ContextContainerInfo)
      {
        var contextInfo = ((ContextContainerInfo)this).ContextParentContainerFieldInfo;
        if (contextInfo != null)
        {
          ILogicalContainerInfo parentContainerInfo;
          parentContainerInfo = contextInfo.DataType as ILogicalContainerInfo;
          if (parentContainerInfo != null)
          {
            return parentContainerInfo.GetVersionSelectionFormulas(engine);
          }
        }
      }
      return engine.RuleAppInfo.VersionSelectionFormulas;
    }

    public string BoundTypeName
    {
      // Returns "FullName, AssemblyName" of the bound class, or null when the container is not
      // object-bound.
      get { return BoundClassInfo != null ? String.Format("{0}, {1}", BoundClassInfo.FullName, BoundClassInfo.AssemblyName) : null; }
    }

    public override String FullName { get { return Name; } }

    public override bool IsPrimitive { get { return false; } }
    public override bool IsContainer { get { return true; } }
    public bool ChildrenCanOwnDependencies { get { return true; } }
    /// <summary>
    /// A container counts as a collection member exactly when AnchoredParentCollectionField is set.
    /// </summary>
    public bool IsCollectionMemberContainer { get { return AnchoredParentCollectionField != null; } }
    public bool IsDecision { get { return ValueClass == ValueClass.DecisionContainer; } }
    public bool HasParentContainerField { get { return ParentContainerFieldInfo != null; } }

    IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters { get { return Enumerable.Empty<ILogicInfo>(); } }
    IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements() { return Values.GetChildElementsUnder(this); }

    /// <summary>
    /// The public getter queries Values on every call. The interface getter below stores the first
    /// result, null included, and never queries again.
    /// </summary>
    public RuleSetInfo ApplyDefaultsRuleSetInfo { get { return (RuleSetInfo)Values.GetChildLogicFor(this, LogicGroupKeys.ApplyDefaults).FirstOrDefault(); } }
    IRuleSetInfo IContainerInfo.ApplyDefaultsRuleSetInfo { get { if (!_defaultsRuleSetInitialized) { _defaultsRuleSet = ApplyDefaultsRuleSetInfo; _defaultsRuleSetInitialized = true; } return _defaultsRuleSet; } }
    IFieldInfo IContainerInfo.GetField(string name) { return ((IContainerInfo)this).GetField(name, false); }
    /// <summary>
    /// Uses a current-culture comparison and is case-sensitive unless requested otherwise; the
    /// public GetField below uses an exact == match instead.
    /// </summary>
    IFieldInfo IContainerInfo.GetField(string name, bool caseInsensitive) { return Values.NonSystemFields.FirstOrDefault(item => String.Compare(item.Name, name, caseInsensitive ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture) == 0); }
    IInfoCollection<IFieldInfo> IContainerInfo.Fields { get { return Values.ReadOnly.Fields; } }
    IInfoCollection<IFieldInfo> IContainerInfo.NonSystemFields { get { return Values.ReadOnly.NonSystemFields; } }

    /// <summary>
    /// A container already in checkList yields nothing, which ends cycles through implicit
    /// contexts. Otherwise it yields the vocabulary templates first, then those reachable through
    /// each implicit name-resolution field.
    /// </summary>
    public IEnumerable<ExpressionTemplateInfo> GetResolvableExpressionTemplates(InfoHashSet checkList)
    {
      if (!checkList.Add(InfoId)) yield break;

      if (Vocabulary != null)
      {
        foreach (ExpressionTemplateInfo info in Vocabulary.ExpressionTemplates)
        {
          yield return info;
        }
      }

      foreach (FieldInfo implicitField in Values.ImplicitNameResolutionContexts)
      {
        foreach (ExpressionTemplateInfo i in implicitField.GetResolvableExpressionTemplates(checkList))
        {
          yield return i;
        }
      }
    }

    /// <summary>
    /// An object-bound container yields itself first. Unless localOnly is set, each path found
    /// through an implicit context field gets that field appended as context.
    /// </summary>
    public virtual IEnumerable<ResolvableNamePath> GetResolvableInstanceMethodContainers(InfoHashSet checkList, bool localOnly)
    {
      if (BoundClassInfo != null)
      {
        yield return new ResolvableNamePath(this);
      }

      if (!localOnly)
      {
        foreach (FieldInfo implicitField in Values.ImplicitNameResolutionContexts)
        {
          foreach (ResolvableNamePath path in implicitField.GetResolvableInstanceMethodContainers(checkList, false))
          {
            path.AppendContext(implicitField);
            yield return path;
          }
        }
      }
    }

    /// <summary>
    /// Walks up through parent container fields until it reaches an authored entity, appending one
    /// parent field per level. For C under B under authored A, the path starts at A, then appends
    /// B's parent field, then C's. A revisit reported by checkList ends that branch with false.
    /// </summary>
    public virtual bool TryGetPathToAuthoredEntity(InfoHashSet checkList, out ResolvableNamePath path)
    {
      if (checkList.FailedToAdd(InfoId))
      {
        path = null;
        return false;
      }

      if (IsAuthoredEntity)
      {
        path = new ResolvableNamePath(this);
        return true;
      }

      ResolvableNamePath parentContainerNamePath;
      if (ParentContainerFieldInfo != null && ParentContainerFieldInfo.DataType.IsContainer && ParentContainerFieldInfo.DataType.ToContainerInfo().TryGetPathToAuthoredEntity(checkList, out parentContainerNamePath))
      {
        parentContainerNamePath.AppendContext(ParentContainerFieldInfo);
        path = parentContainerNamePath;
        return true;
      }

      path = null;
      return false;
    }

    /// <summary>
    /// Local names come first. With localOnly set, the only other result is the parent authored
    /// entity reached through the parent field. Otherwise it yields this container (for static
    /// references) and then names found through each implicit context field, each prefixed with
    /// that field.
    /// </summary>
    public virtual IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
    {
      if (checkList.FailedToAdd(InfoId)) yield break;

      foreach (var path in GetResolvableLocalNames(matchingName))
      {
        yield return path;
      }

      if (localOnly)
      {
        if (ParentContainerFieldInfo != null && ParentContainerFieldInfo.DataType.IsContainer)
        {
          ContainerInfo parentContainerInfo = ParentContainerFieldInfo.DataType.ToContainerInfo();
          if (parentContainerInfo.IsAuthoredEntity)
          {
            var possiblePath = new ResolvableNamePath(parentContainerInfo);
            possiblePath.AppendContext(ParentContainerFieldInfo);
            yield return possiblePath;
          }
        }

        yield break;
      }
      else
      {
        yield return new ResolvableNamePath(this); // Could be a static method reference

        foreach (FieldInfo implicitField in Values.ImplicitNameResolutionContexts)
        {
          foreach (ResolvableNamePath path in implicitField.GetResolvableNames(checkList, false, matchingName))
          {
            path.AppendContext(implicitField);
            yield return path;
          }
        }
      }
    }

    /// <summary>
    /// Returns the member named "Rules" only when the container is an independent ruleset and that
    /// member is a RuleSetInfo; otherwise returns null.
    /// </summary>
    public RuleSetInfo GetRuleSetInfoForIndependentRulesetContainer()
    {
      if (ValueClass != ValueClass.IndependentRuleset)
        return null;
      const string ruleMemberName = "Rules";
      ValueInfo valueInfo = Values.FirstOrDefault(info => info.Name == ruleMemberName);

      if (valueInfo is RuleSetInfo)
        return (RuleSetInfo)valueInfo;
      else
        return null;
    }

    /// <summary>
    /// With a name, it yields at most one local member from the by-name lookup. Without one, it
    /// yields every local member. In both cases an independent ruleset container also yields every
    /// parameter of its Rules ruleset, whatever name was asked for.
    /// </summary>
    protected IEnumerable<ResolvableNamePath> GetResolvableLocalNames(string matchingName)
    {
      if (matchingName != null)
      {
        ValueInfo member;
        if (Values.LocalValuesByName.TryGetValue(matchingName, out member))
        {
          yield return new ResolvableNamePath(member);
        }

        if (ValueClass == ValueClass.IndependentRuleset)
        {
          RuleSetInfo ruleSet = GetRuleSetInfoForIndependentRulesetContainer();
          if (ruleSet != null)
          {
            foreach (RuleSetParameterInfo param in ruleSet.Parameters)
            {
              yield return new ResolvableNamePath(param);
            }
          }
        }
      }
      else
      {
        foreach (ValueInfo member in Values.LocalValuesByName.Values)
        {
          yield return new ResolvableNamePath(member);
        }

        if (ValueClass == ValueClass.IndependentRuleset)
        {
          RuleSetInfo ruleSet = GetRuleSetInfoForIndependentRulesetContainer();
          if (ruleSet != null)
          {
            foreach (RuleSetParameterInfo param in ruleSet.Parameters)
            {
              yield return new ResolvableNamePath(param);
            }
          }
        }
      }
    }

    public FieldInfo GetField(string name)
    {
      return Values.NonSystemFields.FirstOrDefault(info => info.Name == name);
    }

    public IEnumerable<LogicInfo> ChildLogic
    {
      get { return Values.GetChildLogicFor(this, null); }
    }

    /// <summary>
    /// Filters ChildLogic to rulesets flagged as auto-procedural, re-evaluated on each enumeration.
    /// </summary>
    public IEnumerable<RuleSetInfo> GetAutoProceduralRulesets()
    {
      return ChildLogic.Where(info => info is RuleSetInfo).Cast<RuleSetInfo>().
                        Where(rsInfo => rsInfo.IsAutoProceduralRuleSet);
    }

    /// <summary>
    /// The ring must match both the number and this container, because the debug code also filters
    /// ContainerExecutionRings by Container. Agenda values come back sorted by IntraRingSequence; a
    /// missing ring yields nothing.
    /// </summary>
    public IEnumerable<IValueInfo> GetItemsToAgenda(int forRingNumber)
    {
      ContainerExecutionRingInfo ring =
        ContainerExecutionRings.FirstOrDefault(a => a.RingNumber == forRingNumber && a.Container == this);

      if (ring == null) yield break;

      IOrderedEnumerable<ValueInfo> valuesToAgenda = ring.ValuesToAgenda.OrderBy(a => a.IntraRingSequence);
      foreach (ValueInfo valueInfo in valuesToAgenda)
      {
        yield return valueInfo;
      }

    }

    /// <summary>
    /// Walk values are yielded before execute values, and each group is sorted on its own. For
    /// example, a walk value with sequence 5 comes before an execute value with sequence 1.
    /// </summary>
    public IEnumerable<IValueInfo> GetItemsToExecute(int forRingNumber)
    {
      ContainerExecutionRingInfo ring = ContainerExecutionRings.FirstOrDefault(a => a.RingNumber == forRingNumber && a.Container == this);

      if (ring == null) yield break;

      IOrderedEnumerable<ValueInfo> valuesToWalk = ring.ValuesToWalk.OrderBy(a => a.IntraRingSequence);
      foreach (IValueInfo valueInfo in valuesToWalk)
      {
        yield return valueInfo;
      }

      IOrderedEnumerable<ValueInfo> valuesToExecute = ring.ValuesToExecute.OrderBy(a => a.IntraRingSequence);
      foreach (IValueInfo valueInfo in valuesToExecute)
      {
        yield return valueInfo;
      }
    }

    /// <summary>
    /// Generated once; later changes to ContainerExecutionRings do not reach GetNextRingNumber.
    /// </summary>
    private void EnsureCacheExecutionRingNumbers()
    {
      if (_cachedFromRingToRingTable == null)
        _cachedFromRingToRingTable = ContainerExecutionRings.GenerateFromRingToRingLookupTable();
    }

    /// <summary>
    /// Returns false when afterRingNumber has no entry, leaving ringNumber at 0; callers start the
    /// walk from -1.
    /// </summary>
    public bool GetNextRingNumber(int afterRingNumber, out int ringNumber)
    {
      EnsureCacheExecutionRingNumbers();
      return _cachedFromRingToRingTable.TryGetValue(afterRingNumber, out ringNumber);
    }

    ContainerInfo ILogicalContainerInfo.ContainerInfo { get { return this; } }

    T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
    {
      return Values.AddNew<T>(this, logicGroupKey);
    }

    ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel { get { return ExecutionModel.None; } }
    LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole { get { return LogicDependencyRole.None; } }
    bool ILogicalContainerInfo.ChildrenCanRunInParallel { get { return false; } }
    int ILogicalContainerInfo.MaxExecutionCount { get { return -1; } }
    public bool DependencyOwner { get { return false; } }

    ExecutionModel IExecutableInfo.ExecutionModel { get { return ExecutionModel.ContainerWalkByRing; } }
    public string RightHandElementId { get { return null; } }
    public bool RecordRuleValue { get { return false; } }
    int IExecutableInfo.MaxExecutionCount { get { return -1; } }
    IClearAgendaBehaviorInfo IExecutableInfo.PostExecuteAgendaBehavior { get { return null; } }
    IClearAgendaBehaviorInfo IExecutableInfo.PreExecuteAgendaBehavior { get { return null; } }
    public bool IsField { get { return false; } }
    public bool IsCalculatedField { get { return false; } }
    public bool IsRuleSet { get { return false; } }
    public bool IsRuleElement { get { return false; } }
    public bool IsAction { get { return false; } }
    public virtual bool IsContextContainer { get { return false; } }
    public bool IsTransientState { get { return false; } }
    public bool IsRuleSetParameter { get { return false; } }
    public bool IsDeclaredVariable { get { return false; } }
    public bool IsImplicitParentContextField { get { return false; } }

    public override string ToString()
    {
      return String.Format("{0} ({1})", Name, GetType().Name);
    }

    public bool HasApplyDefaultsRuleSet { get { return ApplyDefaultsRuleSetInfo != null; } }

    void IBuildableInfo.Build(BuildEngine engine, BuildTaskFrame taskFrame)
    {
      Build(engine, taskFrame);
    }

    /// <summary>
    /// The version formulas are checked first, and the walk function id is set before the children
    /// build. ConsumptionScore is set to 1 only after the children are built, so each non-system
    /// field ends the build with score 1.
    /// </summary>
    protected virtual void Build(BuildEngine engine, BuildTaskFrame taskFrame)
    {
      ContainerInfo info = this;
      engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.New(this), this, OverriddenVersionDateExpressions);

      info.FunctionId = FunctionIds.Execute.Containers.WalkContainerFunction;
      Build_Children(engine, taskFrame);
      foreach (FieldInfo field in info.Values.NonSystemFields)
      {
        field.ConsumptionScore = 1;
      }
      // Computed last, after all children are built.
      CanHaveCircularReference = HasRecursiveReferenceTo(new HashSet<ContainerInfo>(), this, this);
    }

    /// <summary>
    /// Depth-first search from fromContainer through non-system fields of container type, or
    /// collections of containers, looking for toContainer. checkList stops revisits, so cycles that
    /// never reach toContainer still end. For example, if A has a field of type B and B has a
    /// collection of A, the result for A is true.
    /// </summary>
    private static bool HasRecursiveReferenceTo(HashSet<ContainerInfo> checkList, ContainerInfo fromContainer, ContainerInfo toContainer)
    {
      if (checkList.Add(fromContainer))
      {
        foreach (FieldInfo field in fromContainer.Values.NonSystemFields)
        {
          if (field.DataType.IsContainer)
          {
            ContainerInfo otherContainer = field.DataType.ToContainerInfo();
            if (otherContainer == toContainer || HasRecursiveReferenceTo(checkList, otherContainer, toContainer))
            {
              return true;
            }
          }
          else if (field.DataType.IsCollection)
          {
            CollectionInfo collectionInfo = field.DataType.ToCollectionInfo();
            if (collectionInfo.MemberDataType.IsContainer)
            {
              ContainerInfo otherContainer = collectionInfo.MemberDataType.ToContainerInfo();
              if (otherContainer == toContainer || HasRecursiveReferenceTo(checkList, otherContainer, toContainer))
              {
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    private void Build_Children(BuildEngine buildEngine, BuildTaskFrame currentTaskFrame)
    {
      ContainerInfo info = this;
      // ToList iterates a copy, so changes to Values made while children are built cannot disturb
      // this loop.
      foreach (ValueInfo child in info.Values.ToList())
      {
        // Applies to every child, whether or not it is built below.
        child.EnsureCachedRightHandElementId();

        //Logic that appears on DecisionRows does not get built.
        //  That logic is NOT parented to the DecisionRow, but instead to the owner of the values table.
        //  Only logic that is explicitly parented to this container gets built.
        if (child.LogicalParentContainer == info && !ReferenceEquals(child, info.ParentContainerFieldInfo))
        {
          buildEngine.BuildInfo(currentTaskFrame, child);
        }
        child.IntraRingSequence = child.LoadSequence; //For logic that hasn't been built, we'll use the load sequence.
      }
    }

    /// <summary>
    /// A collection member container passes its frame through without creating an event. Other
    /// containers create a ProcessDecision or ProcessContainer event carrying their non-passthrough
    /// child frames.
    /// </summary>
    IEnumerable<TraceEventFrameSet> ITraceEventInfo.GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
    {
      if (IsCollectionMemberContainer)
      {
        yield return TraceEventFrameSet.Passthrough(frame);
      }
      else
      {
        var traceActivityType = IsDecision ? TraceActivityType.ProcessDecision : TraceActivityType.ProcessContainer;
        yield return new TraceEventFrameSet(infoResolver.CreateTraceEvent(parentEventId, frame, traceActivityType, frame.Name, null, false, languageRuleDefId, legacyDecisionTableDefId), frame.GetNonPassthroughChildFrames());
      }
    }

    /// <summary>
    /// A container accepts assignment only from this same instance or from a null or unknown type.
    /// </summary>
    public override bool SupportsAssignmentFrom(DataTypeInfo info)
    {
      return ReferenceEquals(info, this) || info.IsNullOrUnknown;
    }

    /// <summary>
    /// Equality is allowed only when this container is an entity and the other type is an entity,
    /// null or unknown, or a string.
    /// </summary>
    public override bool SupportsEqualityComparisonWith(DataTypeInfo info)
    {
      return IsEntity && (info.IsEntity || info.IsNullOrUnknown || info.IsString);
    }

    public override bool SupportsScalarComparisonWith(DataTypeInfo info)
    {
      return false;
    }

    protected override bool TryGetIxbeLixDataType(out IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType ixbeLixDataType)
    {
      // Saved state holds an entity field as the load sequence of its container.
      ixbeLixDataType = IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType.CONTAINER;
      return true;
    }

    /// <summary>
    /// Builds an evaluation of the parent container field when one exists; without one, evalInfo is
    /// null and the result is false.
    /// </summary>
    public virtual bool TryBuildEvalToLogicalParent(BuildEngine engine, out EvalInfo evalInfo)
    {
      if (HasParentContainerField)
      {
        evalInfo = engine.BuildEvalToValueInfo(ParentContainerFieldInfo);
        return true;
      }

      evalInfo = null;
      return false;
    }

    #region Rule Agenda Builder and Metrics

    /// <summary>All the Automatic firing rulesets (not just Procedural)</summary>
    public IEnumerable<RuleSetInfo> AutoFireRuleSets
    {
      get
      {
        // Any ruleset whose execution model is not Explicit counts as auto-fire.
        return from ruleSet in ChildLogic.OfType<RuleSetInfo>() where ruleSet.ExecutionModel != ExecutionModel.Explicit select ruleSet;
      }
    }

    #endregion

    #region IExecutableInfo Interface

    bool IExecutableInfo.ShowInExecutionLog { get { return IsAuthoredEntity; } }
    bool IExecutableInfo.ShowAsElementInDetailStats { get { return false; } }

    #endregion

    #region IContainerInfo Interface

    bool IContainerInfo.IsObjectBound { get { return BoundClassInfo != null; } }

    private Dictionary<EvalInfo, ValueInfo> _cachedPartialValueInfos;

    /// <summary>
    /// The dictionary is created lazily by whichever of the two methods runs first.
    /// </summary>
    internal bool TryGetCachedPartialValue(EvalInfo evalInfo, out ValueInfo partialValueInfo)
    {
      if (this._cachedPartialValueInfos == null)
        this._cachedPartialValueInfos = new Dictionary<EvalInfo, ValueInfo>();
      return this._cachedPartialValueInfos.TryGetValue(evalInfo, out partialValueInfo);
    }

    /// <summary>
    /// Dictionary.Add throws on a key already present, so callers check with
    /// TryGetCachedPartialValue before adding.
    /// </summary>
    internal void AddCachedPartialValue(EvalInfo evalInfo, ValueInfo partialValueInfo)
    {
      if (this._cachedPartialValueInfos == null)
        this._cachedPartialValueInfos = new Dictionary<EvalInfo, ValueInfo>();
      this._cachedPartialValueInfos.Add(evalInfo, partialValueInfo);
    }

    /// <summary>
    /// A classification owned by a field gets that field's id, then "/" and its display name. For
    /// example, a field id "/Order" and display name "High" give "/Order/High". Other
    /// classifications get "/" plus the display name, and all other children get "/" plus their
    /// name.
    /// </summary>
    string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
    {
      if (forChildValueInfo is ClassificationInfo)
      {
        var rownull = (ClassificationInfo)forChildValueInfo;
        if (rownull.ClassificationOwner is FieldInfo)
        {
          var fi = (FieldInfo)rownull.ClassificationOwner;
          fi.EnsureCachedRightHandElementId();
          return fi.RightHandElementId + "/" + rownull.DisplayName;
        }
        else
          return "/" + rownull.DisplayName;

      }
      return "/" + forChildValueInfo.Name;
    }
    #endregion

    /// <summary>
    /// Group keys used to select child logic; "Logic" is the only key that
    /// IncludeGroupKeyInChildrenFullName leaves out of child full names.
    /// </summary>
    public static class LogicGroupKeys
    {
      public const string Logic = "Logic";
      public const string ApplyDefaults = "ApplyDefaults";
      public const string Validations = "Validations";
    }

  }
}
