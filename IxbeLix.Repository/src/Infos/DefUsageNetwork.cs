/*
 * Finds every def related to one source def by walking a graph of InfoUsage edges outward from the
 * infos linked to that def, in two directions. The constructor indexes all usages from the
 * provider's table by their left info and by their right info. The downhill walk follows edges
 * from an info to what it uses, and the uphill walk follows edges from an info back to what uses
 * it. When a walk reaches an info that resolves to a source def, it emits a DefUsage with a type
 * seen from the target's side and the trace stack of steps that led there. Hidden logic is
 * reported under its container, and each walk carries a HashSet of visited infos, checked through
 * FailedToAdd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos
{
    public sealed class DefUsageNetwork
    {
        /// <summary>
        /// Shared result for an info with no usages on a side; the lookups hand it out only as
        /// IEnumerable and the walks only enumerate it, so this one instance is never filled.
        /// </summary>
        private static readonly List<InfoUsage> EMPTY_USAGE_LIST = new List<InfoUsage>();

        readonly RuleApplicationInfo _ruleAppInfo;
        readonly InfoUsageTable _usageTable;
        /// <summary>
        /// Maps each info to the usages in which it is the left side, that is, its edges to what it
        /// uses; the downhill walks read this.
        /// </summary>
        readonly Dictionary<IInfo, List<InfoUsage>> _leftJoinUsages;
        /// <summary>
        /// Maps each info to the usages in which it is the right side, that is, its edges from what
        /// uses it; the uphill walks read this, and so does the search for ChildOf children.
        /// </summary>
        readonly Dictionary<IInfo, List<InfoUsage>> _rightJoinUsages;
        internal RuleApplicationInfo RuleAppInfo { get { return _ruleAppInfo; } }

        internal DefUsageNetwork(RuleApplicationInfo ruleAppInfo)
        {
            _ruleAppInfo = ruleAppInfo;
            // The table must be read before FillLeftRightUsageLookups runs; the lookups are built
            // once here, so usages added to the table later are not seen by this network.
            _usageTable = _ruleAppInfo.Provider.GetInfoUsageTable();

            _leftJoinUsages = new Dictionary<IInfo, List<InfoUsage>>();
            _rightJoinUsages = new Dictionary<IInfo, List<InfoUsage>>();

            FillLeftRightUsageLookups();
        }

        // Do not throw. Build it, but report any errors as DefUsageErrors
        public static DefUsageNetwork Create(RuleApplicationDef ruleApplicationDef)
        {
            // PlatformValidation.None is passed to the build; whatever the build records in the
            // info's Errors is exposed through the Errors property.
            return new DefUsageNetwork(BuildEngine.BuildRuleApplicationInfo(ruleApplicationDef, PlatformValidation.None, true));
        }

        /// <summary>
        /// Wraps each build error's UserMessage lazily, so each enumeration creates new
        /// DefUsageError objects from the current build errors.
        /// </summary>
        public IEnumerable<DefUsageError> Errors
        {
            get
            {
                foreach (BuildErrorInfo buildError in _ruleAppInfo.Errors)
                    yield return new DefUsageError(buildError.UserMessage);
            }
        }

        public bool HasErrors
        {
            // Any stops after the first error, so this does not wrap the whole error list.
            get { return this.Errors.Any(); }
        }

        /// <summary>
        /// Swaps each active and passive pair, so applying it twice returns the input, for example
        /// Updates to UpdatedBy and back; any value not paired here throws.
        /// </summary>
        public static DefUsageType GetInverseOfDefUsage(DefUsageType defUsageType)
        {
            switch (defUsageType)
            {
                case DefUsageType.ActivatedBy: return DefUsageType.Activates;
                case DefUsageType.Activates: return DefUsageType.ActivatedBy;
                case DefUsageType.Binds: return DefUsageType.BoundTo;
                case DefUsageType.BoundTo: return DefUsageType.Binds;
                case DefUsageType.CategoryOf: return DefUsageType.HasCategoryMember;
                case DefUsageType.HasCategoryMember: return DefUsageType.CategoryOf;
                case DefUsageType.ChildOf: return DefUsageType.ParentOf;
                case DefUsageType.ParentOf: return DefUsageType.ChildOf;
                case DefUsageType.ClassifiedBy: return DefUsageType.Classifies;
                case DefUsageType.Classifies: return DefUsageType.ClassifiedBy;
                case DefUsageType.ConsumedBy: return DefUsageType.Consumes;
                case DefUsageType.Consumes: return DefUsageType.ConsumedBy;
                case DefUsageType.DeactivatedBy: return DefUsageType.Deactivates;
                case DefUsageType.Deactivates: return DefUsageType.DeactivatedBy;
                case DefUsageType.ExecutedBy: return DefUsageType.Executes;
                case DefUsageType.Executes: return DefUsageType.ExecutedBy;
                case DefUsageType.InvalidatedBy: return DefUsageType.Invalidates;
                case DefUsageType.Invalidates: return DefUsageType.InvalidatedBy;
                case DefUsageType.TypeUsedBy: return DefUsageType.UsesType;
                case DefUsageType.UsesType: return DefUsageType.TypeUsedBy;
                case DefUsageType.UpdatedBy: return DefUsageType.Updates;
                case DefUsageType.Updates: return DefUsageType.UpdatedBy;
                default:
                    throw new Exception("Unknown Def Usage Type - " + defUsageType.ToString());
            }
        }

        public IEnumerable<DefUsage> GetDefUsages(Guid targetDefGuid)
        {
            // Unlike the two-argument overload, results are not passed through Distinct, so a def
            // reached along several paths or from several linked infos appears once per path, each
            // with its own trace.
            return GetDefUsages_Internal(targetDefGuid, includeChildren: false);
        }

        public IEnumerable<DefUsage> GetDefUsages(Guid targetDefGuid, bool includeChildren)
        {
            // Distinct uses DefUsage's equality and, being deferred, runs the whole walk again on
            // each enumeration of the result.
            return GetDefUsages_Internal(targetDefGuid, includeChildren: includeChildren).Distinct();
        }

        /// <summary>
        /// Usages whose right side is rightInfo, i.e. edges pointing at it from the infos that use
        /// it; the edge A Consumes B is listed under B.
        /// </summary>
        private IEnumerable<InfoUsage> Usages_WithRightInfoMatching(IInfo rightInfo)
        {
            List<InfoUsage> infoUsages;
            if (_rightJoinUsages.TryGetValue(rightInfo, out infoUsages))
                return infoUsages;

            return EMPTY_USAGE_LIST;
        }

        /// <summary>
        /// Usages whose left side is leftInfo, i.e. its edges to what it uses; the edge A Consumes
        /// B is listed under A.
        /// </summary>
        private IEnumerable<InfoUsage> Usages_WithLeftInfoMatching(IInfo leftInfo)
        {
            List<InfoUsage> infoUsages;
            if (_leftJoinUsages.TryGetValue(leftInfo, out infoUsages))
                return infoUsages;

            return EMPTY_USAGE_LIST;
        }

        /// <summary>
        /// A LogicInfo the author cannot see; the walks treat such logic as part of its container
        /// rather than as a def of its own.
        /// </summary>
        private static bool IsHiddenLogicInfo(IInfo info)
        {
            return info is LogicInfo && ((LogicInfo)info).IsVisibleToAuthor == false;
        }

        /// <summary>
        /// Each usage goes into both lookups, so the edge A Consumes B is found from A downhill and
        /// from B uphill; duplicate usages in the table stay duplicates, and keys rely on the
        /// infos' own equality.
        /// </summary>
        private void FillLeftRightUsageLookups()
        {
            foreach (InfoUsage usage in _usageTable.AllUsages)
            {
                List<InfoUsage> leftJoin;
                if (!_leftJoinUsages.TryGetValue(usage.LeftInfo, out leftJoin))
                {
                    leftJoin = new List<InfoUsage>();
                    _leftJoinUsages.Add(usage.LeftInfo, leftJoin);
                }

                List<InfoUsage> rightJoin;
                if (!_rightJoinUsages.TryGetValue(usage.RightInfo, out rightJoin))
                {
                    rightJoin = new List<InfoUsage>();
                    _rightJoinUsages.Add(usage.RightInfo, rightJoin);
                }

                leftJoin.Add(usage);
                rightJoin.Add(usage);
            }
        }

        /// <summary>
        /// A guid without a source def yields nothing; because this is an iterator, none of the
        /// walk runs until the result is enumerated.
        /// </summary>
        private IEnumerable<DefUsage> GetDefUsages_Internal(Guid targetDefGuid, bool includeChildren)
        {
            SourceDefInfo targetDefInfo = _ruleAppInfo.GetSourceDefInfo(targetDefGuid);
            if (targetDefInfo == null)
                yield break;

            foreach (IInfo targetInfo in targetDefInfo.LinkedInfos)
            {
                // Each direction starts with its own empty checkList and a trace rooted at the
                // linked info, so an info visited downhill can be visited again uphill.
                foreach (var defUsage in GetDownhillDefUsages(new HashSet<IInfo>(), targetInfo, includeChildren, isFirstLevel: true, parentTraceStack: InfoUsageTraceStack.New(targetInfo)))
                    yield return defUsage;

                foreach (var defUsage in GetUphillDefUsages(new HashSet<IInfo>(), targetInfo, includeParent: true, parentTraceStack: InfoUsageTraceStack.New(targetInfo)))
                    yield return defUsage;
            }
        }

        /// <summary>
        /// Walks from rightInfo to the infos that use it and reports the defs they resolve to with
        /// reversed types such as ConsumedBy or UpdatedBy; includeParent controls whether
        /// structural edges from a parent that is not a container are reported.
        /// </summary>
        private IEnumerable<DefUsage> GetUphillDefUsages(HashSet<IInfo> checkList, IInfo rightInfo, bool includeParent, InfoUsageTraceStack parentTraceStack)
        {
            // checkList is shared with the recursive calls, so an info that FailedToAdd rejects is
            // not expanded again; this is what ends cycles in the usage graph.
            if (checkList.FailedToAdd(rightInfo))
                yield break;

            // An assembly is walked through each method of each of its classes, so usages pointing
            // at any method count toward the assembly; the trace records assembly contains class,
            // then class contains method.
            if (rightInfo is ExternalAssemblyInfo)
            {
                ExternalAssemblyInfo exAss = (ExternalAssemblyInfo)rightInfo;
                foreach (var exClass in exAss.Classes)
                {
                    InfoUsageTraceStack classTraceStack = parentTraceStack.Push_AssemblyContainsClassRelationship(exAss, exClass);

                    foreach (var exMethod in exClass.Methods)
                    {
                        InfoUsageTraceStack methodTraceStack = classTraceStack.Push_ClassContainsMethodRelationship(exClass, exMethod);

                        foreach (var defUsage in GetUphillDefUsages(checkList, exMethod, includeParent: true, parentTraceStack: methodTraceStack))
                            yield return defUsage;
                    }
                }
            }

            // A database connection also reaches the schema endpoint infos of the same rule app
            // whose EndPointName equals the connection's Name; these are walked with includeParent
            // false and no extra trace step, and the connection's own usages are still processed
            // below.
            if (rightInfo is DatabaseConnectionInfo)
            {
                DatabaseConnectionInfo endpoint = (DatabaseConnectionInfo)rightInfo;
                foreach (var schemaInfo in endpoint.ParentRuleApp.SchemaEndPointXmlInfos.Where(info => info.EndPointName == endpoint.Name))
                    foreach (var defUsage in GetUphillDefUsages(checkList, schemaInfo, includeParent: false, parentTraceStack: parentTraceStack))
                        yield return defUsage;
            }

            var infoUsages = Usages_WithRightInfoMatching(rightInfo);
            foreach (InfoUsage usage in infoUsages)
            {
                IInfo usageLeftInfo = usage.LeftInfo;
                InfoUsageTraceStack usageTraceStack = parentTraceStack.Push_InfoUsage(usage);

                switch (usage.UsageType)
                {
                    // A consumer that resolves to a def is reported as ConsumedBy; otherwise the
                    // walk climbs through the consumer and keeps includeParent.
                    case InfoUsageType.Consumes:
                        DefUsage consumedByExternalDef;
                        if (TryGetExternalDefUsage(usageLeftInfo, DefUsageType.ConsumedBy, usageTraceStack, out consumedByExternalDef))
                            yield return consumedByExternalDef;
                        else
                            foreach (DefUsage consumedUsage in GetUphillDefUsages(checkList, usageLeftInfo, includeParent, usageTraceStack))
                                yield return consumedUsage;
                        break;

                    // A context consumer with no def is not walked with this method;
                    // GenerateUphillExternalDefUsages, with a fresh checkList, follows only
                    // consumption and action edges further up and reports everything it finds as
                    // ConsumedBy.
                    case InfoUsageType.ConsumesContext:
                        DefUsage consumedByExternalDefContext;
                        if (TryGetExternalDefUsage(usageLeftInfo, DefUsageType.ConsumedBy, usageTraceStack, out consumedByExternalDefContext))
                            yield return consumedByExternalDefContext;
                        else
                            foreach (DefUsage consumedUsage in GenerateUphillExternalDefUsages(new HashSet<IInfo>(), usageLeftInfo, DefUsageType.ConsumedBy, usageTraceStack))
                                yield return consumedUsage;

                        break;


                    case InfoUsageType.Updates:
                    case InfoUsageType.Executes:
                    case InfoUsageType.Activates:
                    case InfoUsageType.Deactivates:
                    case InfoUsageType.Invalidates:
                    case InfoUsageType.Classifies:
                        // The action is reported from the target's side, for example an Updates
                        // edge becomes UpdatedBy for the def that performs it or that uses its
                        // performer.
                        DefUsageType matchingDefUsage = GetReverseDefUsage(usage.UsageType);
                        foreach (DefUsage matchingDefUsageInstance in GenerateUphillExternalDefUsages(new HashSet<IInfo>(), usageLeftInfo, matchingDefUsage, usageTraceStack))
                            yield return matchingDefUsageInstance;
                        break;

                    case InfoUsageType.ChildOf:
                    case InfoUsageType.BoundTo:
                    case InfoUsageType.HasCategoryMember:
                    case InfoUsageType.UsesType:
                        // Structural edges are reported one level only and never walked further;
                        // when includeParent is false, as for schema endpoints reached from a
                        // database connection, a parent that is not an ILogicalContainerInfo is
                        // skipped.
                        if (includeParent || usageLeftInfo is ILogicalContainerInfo)
                        {
                            DefUsage parentUsage;
                            if (TryGetExternalDefUsage(usageLeftInfo, GetReverseDefUsage(usage.UsageType), usageTraceStack, out parentUsage))
                                yield return parentUsage;
                        }
                        break;

                    default:
                        // Any InfoUsageType not listed throws, and since this is an iterator the
                        // exception surfaces while the caller enumerates.
                        throw new Exception("Unknown info usage type:" + usage.UsageType.ToString());
                }
            }
        }
        
        /// <summary>
        /// If leftInfo itself resolves to a def, only that one usage is returned and nothing above
        /// it is searched; otherwise GetUphillDefsConsuming climbs until defs are found.
        /// </summary>
        private IEnumerable<DefUsage> GenerateUphillExternalDefUsages(HashSet<IInfo> checkList, IInfo leftInfo, DefUsageType usingDefUsageType, InfoUsageTraceStack parentTraceStack)
        {
            DefUsage defUsage;
            if (TryGetExternalDefUsage(leftInfo, usingDefUsageType, parentTraceStack, out defUsage))
            {
                yield return defUsage;
                yield break;
            }

            foreach (DefUsage usageInstance in GetUphillDefsConsuming(leftInfo, checkList, usingDefUsageType, parentTraceStack))
                yield return usageInstance;
        }

        /// <summary>
        /// Keeps the edge's direction as seen from its left side and is used downhill; Consumes and
        /// ConsumesContext both become Consumes.
        /// </summary>
        private static DefUsageType GetMatchingDefUsage(InfoUsageType infoUsageType)
        {
            switch (infoUsageType)
            {
                case InfoUsageType.Activates: return DefUsageType.Activates;
                case InfoUsageType.BoundTo: return DefUsageType.BoundTo;
                case InfoUsageType.ChildOf: return DefUsageType.ChildOf;
                case InfoUsageType.Classifies: return DefUsageType.Classifies;
                case InfoUsageType.Consumes: return DefUsageType.Consumes;
                case InfoUsageType.ConsumesContext: return DefUsageType.Consumes;
                case InfoUsageType.Deactivates: return DefUsageType.Deactivates;
                case InfoUsageType.Executes: return DefUsageType.Executes;
                case InfoUsageType.HasCategoryMember: return DefUsageType.HasCategoryMember;
                case InfoUsageType.Invalidates: return DefUsageType.Invalidates;
                case InfoUsageType.Updates: return DefUsageType.Updates;
                case InfoUsageType.UsesType: return DefUsageType.UsesType;
                default:
                    throw new Exception("Unknown Info Usage Type - " + infoUsageType.ToString());
            }
        }

        /// <summary>
        /// Gives the type as seen from the right side and is used uphill; for every listed value it
        /// equals GetInverseOfDefUsage applied to GetMatchingDefUsage, for example UsesType gives
        /// UsesType and then TypeUsedBy.
        /// </summary>
        private static DefUsageType GetReverseDefUsage(InfoUsageType infoUsageType)
        {
            switch (infoUsageType)
            {
                case InfoUsageType.Activates: return DefUsageType.ActivatedBy;
                case InfoUsageType.BoundTo: return DefUsageType.Binds;
                case InfoUsageType.ChildOf: return DefUsageType.ParentOf;
                case InfoUsageType.Classifies: return DefUsageType.ClassifiedBy;
                case InfoUsageType.Consumes: return DefUsageType.ConsumedBy;
                case InfoUsageType.ConsumesContext: return DefUsageType.ConsumedBy;
                case InfoUsageType.Deactivates: return DefUsageType.DeactivatedBy;
                case InfoUsageType.Executes: return DefUsageType.ExecutedBy;
                case InfoUsageType.HasCategoryMember: return DefUsageType.CategoryOf;
                case InfoUsageType.Invalidates: return DefUsageType.InvalidatedBy;
                case InfoUsageType.Updates: return DefUsageType.UpdatedBy;
                case InfoUsageType.UsesType: return DefUsageType.TypeUsedBy;
                default:
                    throw new Exception("Unknown Info Usage Type - " + infoUsageType.ToString());
            }
        }

        /// <summary>
        /// Resolves an info to the def it is reported under, trying three cases in order: logic
        /// (possibly redirected to a container), any other IDefInfo with a non-empty SourceDefGuid,
        /// and an external method, which is reported under its assembly's guid. If none applies it
        /// returns false with a null usage.
        /// </summary>
        private static bool TryGetExternalDefUsage(IInfo info, DefUsageType usageType, InfoUsageTraceStack parentTraceStack, out DefUsage returnUsage)
        {
            // Logic is checked before the generic IDefInfo test so hidden logic is redirected
            // instead of being reported under its own guid.
            if (info is LogicInfo)
                return TryGetExternalDefUsage_Internal(new HashSet<IDefInfo>(), (IDefInfo)info, usageType, parentTraceStack, out returnUsage);

            if (info is IDefInfo && ((IDefInfo)info).SourceDefGuid != Guid.Empty)
            {
                returnUsage = new DefUsage(usageType, ((IDefInfo)info).SourceDefGuid, parentTraceStack);
                return true;
            }

            if (info is ExternalMethodInfo)
            {
                var method = (ExternalMethodInfo)info;
                var externalClassInfo = method.ExternalClassInfo;
                var externalAssemblyInfo = externalClassInfo.ExternalAssemblyInfo;

                // The class step is pushed before the assembly step, so the trace reads method,
                // then class, then assembly, moving outward from the usage.
                var traceStackWithExternalEntities = parentTraceStack
                    .Push_ClassContainsMethodRelationship(externalClassInfo, method)
                    .Push_AssemblyContainsClassRelationship(externalAssemblyInfo, externalClassInfo);

                returnUsage = new DefUsage(usageType, externalAssemblyInfo.SourceDefGuid, traceStackWithExternalEntities);
                return true;
            }

            returnUsage = null;
            return false;
        }

        /// <summary>
        /// checkList holds the defs already tried in this one resolution, so a loop among hidden
        /// logic containers ends with false.
        /// </summary>
        private static bool TryGetExternalDefUsage_Internal(HashSet<IDefInfo> checkList, IDefInfo defInfo, DefUsageType usageType, InfoUsageTraceStack parentTraceStack, out DefUsage returnUsage)
        {
            if (checkList.FailedToAdd(defInfo))
            {
                returnUsage = null;
                return false;
            }

            if (defInfo is LogicInfo)
            {
                var logic = (LogicInfo)defInfo;
                if (logic.IsVisibleToAuthor == false)  // For invisible (grouped) logic, reference the container
                {
                    // AssociatedSourceDefInfo is preferred, and LogicalParentContainer is used
                    // only when that is null and the container is an IDefInfo. The recursive
                    // result is returned as is, so a container that fails does not fall back to
                    // the logic's own guid.
                    if (logic.AssociatedSourceDefInfo != null)
                    {
                        var parentDef = logic.AssociatedSourceDefInfo;

                        InfoUsageTraceStack hiddenChildLogicTraceStack = parentTraceStack.Push_HiddenChildLogic(logic, parentDef);
                        return TryGetExternalDefUsage_Internal(checkList, parentDef, usageType, hiddenChildLogicTraceStack, out returnUsage);
                    }
                    else if (logic.LogicalParentContainer is IDefInfo)
                    {
                        var parentDef = (IDefInfo)logic.LogicalParentContainer;

                        InfoUsageTraceStack hiddenChildLogicTraceStack = parentTraceStack.Push_HiddenChildLogic(logic, parentDef);
                        return TryGetExternalDefUsage_Internal(checkList, parentDef, usageType, hiddenChildLogicTraceStack, out returnUsage);
                    }
                }
            }

            // Reached by visible logic, by hidden logic with no usable container, and by every
            // other def; an empty guid means the info does not stand for a def.
            if (defInfo.SourceDefGuid != Guid.Empty)
            {
                returnUsage = new DefUsage(usageType, defInfo.SourceDefGuid, parentTraceStack);
                return true;
            }

            returnUsage = null;
            return false;
        }

        /// <summary>
        /// ToList runs the whole sub-walk at once, so all its additions to the shared checkList are
        /// made before the caller moves on to its next usage.
        /// </summary>
        private IEnumerable<DefUsage> GetDownhillDefUsages(HashSet<IInfo> checkList, IInfo leftInfo, bool includeChildren, bool isFirstLevel, InfoUsageTraceStack parentTraceStack)
        {
            return GetDownhillDefUsages_Internal(checkList, leftInfo, includeChildren, isFirstLevel, parentTraceStack).ToList();
        }

        /// <summary>
        /// Walks from leftInfo to what it uses and reports defs with types seen from leftInfo;
        /// includeChildren also walks the ChildOf children, and isFirstLevel is true only for the
        /// starting info.
        /// </summary>
        private IEnumerable<DefUsage> GetDownhillDefUsages_Internal(HashSet<IInfo> checkList, IInfo leftInfo, bool includeChildren, bool isFirstLevel, InfoUsageTraceStack parentTraceStack)
        {
            if (checkList.FailedToAdd(leftInfo))
                yield break;

            var infoUsages = Usages_WithLeftInfoMatching(leftInfo);
            foreach (InfoUsage usage in infoUsages)
            {
                InfoUsageTraceStack usageTraceStack = parentTraceStack.Push_InfoUsage(usage);
                IInfo usageRightInfo = usage.RightInfo;

                switch (usage.UsageType)
                {
                    case InfoUsageType.Consumes:
                    case InfoUsageType.ConsumesContext:
                        DefUsage usedByExternalDef;
                        // A consumed info without a def is walked through with includeChildren
                        // false, so consumption chains never pull in the children of the infos
                        // they pass through.
                        if (TryGetExternalDefUsage(usageRightInfo, DefUsageType.Consumes, usageTraceStack, out usedByExternalDef))
                            yield return usedByExternalDef;
                        else
                            foreach (DefUsage consumedDefUsage in GetDownhillDefUsages(checkList, usageRightInfo, includeChildren: false, isFirstLevel: false, parentTraceStack: usageTraceStack))
                                yield return consumedDefUsage;
                        break;

                    case InfoUsageType.Updates:
                    case InfoUsageType.Executes:
                    case InfoUsageType.Activates:
                    case InfoUsageType.Deactivates:
                    case InfoUsageType.Invalidates:
                    case InfoUsageType.Classifies:
                        // Each action gets a fresh checkList, and its target is searched along
                        // consumption edges for defs, which are reported with the action's own
                        // type.
                        foreach (var defUsage in GenerateDownhillExternalDefActionUsages(checkList: new HashSet<IInfo>(), fromInfo: usageRightInfo, ambientActionDefUsage: GetMatchingDefUsage(usage.UsageType), parentTraceStack: usageTraceStack))
                            yield return defUsage;
                        break;

                    case InfoUsageType.ChildOf:
                        // Parent edges are reported for the starting info, and for deeper infos
                        // only when children are not being walked. Example: with includeChildren,
                        // a target T whose parent is P and whose child is C reports T ChildOf P,
                        // but C's edge back to T is not reported because T is the target itself.
                        if (isFirstLevel || !includeChildren)
                        {
                            DefUsage childOfUsage;
                            if (TryGetExternalDefUsage(usageRightInfo, DefUsageType.ChildOf, usageTraceStack, out childOfUsage))
                                yield return childOfUsage;
                        }
                        break;

                    case InfoUsageType.BoundTo:
                    case InfoUsageType.HasCategoryMember:
                    case InfoUsageType.UsesType:
                        DefUsage boundToUsage;
                        if (TryGetExternalDefUsage(usageRightInfo, GetMatchingDefUsage(usage.UsageType), usageTraceStack, out boundToUsage))
                            yield return boundToUsage;
                        break;

                    default:
                        throw new Exception("Unknown info usage type:" + usage.UsageType.ToString());
                }
            }

            // ChildOf edges whose right side is leftInfo name its children on their left side.
            var childrenUsages = Usages_WithRightInfoMatching(leftInfo).Where(match => match.UsageType == InfoUsageType.ChildOf);
            foreach (InfoUsage usage in childrenUsages)
            {
                IInfo childOfInfo = usage.LeftInfo;
                // With includeChildren every child is walked; otherwise only hidden logic children
                // are walked, because they are reported as part of leftInfo.
                if (includeChildren)
                {
                    InfoUsageTraceStack childOfUsageTraceStack = parentTraceStack.Push_InfoUsage(usage);
                    foreach (DefUsage childOfUsageInstance in GetDownhillDefUsages(checkList, childOfInfo, includeChildren, false, childOfUsageTraceStack))
                        yield return childOfUsageInstance;
                }
                else if (IsHiddenLogicInfo(childOfInfo))
                {
                    InfoUsageTraceStack hiddenChildTraceStack = parentTraceStack.Push_HiddenChildLogic((LogicInfo)childOfInfo, leftInfo);
                    foreach (DefUsage childOfHiddenChildUsage in GetDownhillDefUsages(checkList, childOfInfo, includeChildren, false, hiddenChildTraceStack))
                        yield return childOfHiddenChildUsage;
                }
            }
        }

        /// <summary>
        /// Searches from fromInfo for defs affected by an action; a def found is reported with
        /// ambientActionDefUsage, and its own usages are not followed. Example: if A Updates B, B
        /// has no def, and B Consumes C, which has one, then C is reported as Updates.
        /// </summary>
        private IEnumerable<DefUsage> GenerateDownhillExternalDefActionUsages(HashSet<IInfo> checkList, IInfo fromInfo, DefUsageType ambientActionDefUsage, InfoUsageTraceStack parentTraceStack)
        {
            if (checkList.FailedToAdd(fromInfo))
                yield break;

            DefUsage ambientActionUsage;
            if (TryGetExternalDefUsage(fromInfo, ambientActionDefUsage, parentTraceStack, out ambientActionUsage))
            {
                yield return ambientActionUsage;
                yield break;
            }

            var subUsages = Usages_WithLeftInfoMatching(fromInfo);
            foreach (InfoUsage subTraceUsage in subUsages)
            {
                InfoUsageTraceStack usageTraceStack = parentTraceStack.Push_InfoUsage(subTraceUsage);
                IInfo usageRightInfo = subTraceUsage.RightInfo;
                // Only consumption edges are followed, and other usage types fall through the
                // switch unhandled. Passing through a ConsumesContext edge changes the reported
                // type to Consumes for everything below it.
                switch (subTraceUsage.UsageType)
                {
                    case InfoUsageType.Consumes:
                        foreach (DefUsage usage in GenerateDownhillExternalDefActionUsages(checkList, usageRightInfo, ambientActionDefUsage, usageTraceStack))
                            yield return usage;
                        break;

                    case InfoUsageType.ConsumesContext:
                        foreach (DefUsage usage in GenerateDownhillExternalDefActionUsages(checkList, usageRightInfo, DefUsageType.Consumes, usageTraceStack))
                            yield return usage;
                        break;
                }
            }
        }

        /// <summary>
        /// Climbs from rightInfo through consumption and action edges until each branch reaches an
        /// info with a def, which is reported with setUsageTo whatever the edge type; structural
        /// edges are ignored.
        /// </summary>
        private IEnumerable<DefUsage> GetUphillDefsConsuming(IInfo rightInfo, HashSet<IInfo> checkList, DefUsageType setUsageTo, InfoUsageTraceStack parentTraceStack)
        {
            if (checkList.FailedToAdd(rightInfo))
                yield break;

            var usagesConsumingInfo = Usages_WithRightInfoMatching(rightInfo);
            foreach (InfoUsage traceUsage in usagesConsumingInfo)
            {
                InfoUsageTraceStack usageTraceStack = parentTraceStack.Push_InfoUsage(traceUsage);

                switch (traceUsage.UsageType)
                {
                    case InfoUsageType.Consumes:
                    case InfoUsageType.ConsumesContext:
                    case InfoUsageType.Updates:
                    case InfoUsageType.Executes:
                    case InfoUsageType.Activates:
                    case InfoUsageType.Deactivates:
                    case InfoUsageType.Invalidates:
                    case InfoUsageType.Classifies:
                        IInfo traceUsageLeftInfo = traceUsage.LeftInfo;
                        DefUsage usingExternalDef;
                        if (TryGetExternalDefUsage(traceUsageLeftInfo, setUsageTo, usageTraceStack, out usingExternalDef))
                            yield return usingExternalDef;
                        else
                        {
                            foreach (DefUsage consumptionUsageInstance in GetUphillDefsConsuming(traceUsageLeftInfo, checkList, setUsageTo, usageTraceStack))
                                yield return consumptionUsageInstance;
                        }
                        break;
                }
            }

            // Hidden logic is also climbed through its ChildOf parents, so whoever uses the
            // container is reported as using the hidden logic; this trace step names no parent.
            if(IsHiddenLogicInfo(rightInfo))
            {
                InfoUsageTraceStack traceStack = parentTraceStack.Push_HiddenChildLogic((LogicInfo)rightInfo, null);
                var potentialChildrenUsages = Usages_WithLeftInfoMatching(rightInfo).Where(match => match.UsageType == InfoUsageType.ChildOf);
                foreach (InfoUsage traceUsage in potentialChildrenUsages)
                {
                    foreach (DefUsage defUsage in GetUphillDefsConsuming(traceUsage.RightInfo, checkList, setUsageTo, traceStack.Push_InfoUsage(traceUsage)))
                        yield return defUsage;
                }
            }

        }

    }
}
