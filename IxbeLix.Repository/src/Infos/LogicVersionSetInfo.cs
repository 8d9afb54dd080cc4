/*
 * Holds a default logic body plus zero or more dated versions, with one selected at run time by a
 * compiled index expression. The nested loader creates the info and adds a system string field for
 * the active version name. It loads the default body through a caller-supplied callback under the
 * DefaultLogic group key, then loads each version under its own key while feeding names and dates
 * to a GetVersionBuilder. The builder's text becomes ActiveVersionIndexSourceExpression, which
 * Build compiles after building the children. Children are not stored on this object; the
 * accessors query the parent container's value table by group key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    internal class LogicVersionSetInfo : LogicInfo, ILogicVersionSetInfo, ILogicalContainerInfo, ILogicElementsContainerInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Marks each default and versioned child as a ChildOf this set, in the order
        /// GetAllMyChildren yields them.
        /// </summary>
        private void OnAppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            foreach (var child in GetAllMyChildren())
            {
                infoUsageTable.AddUsage(child, InfoUsageType.ChildOf, this);
            }
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);

            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ActiveVersionIndexEvalInfo);
            OnAppendInfoUsages(infoUsageTable);
        }

        IEvalInfo ILogicVersionSetInfo.ActiveVersionIndexEvalInfo { get { return ActiveVersionIndexEvalInfo; } }
        IFieldInfo ILogicVersionSetInfo.ActiveVersionNameFieldInfo { get { return ActiveVersionNameFieldInfo; } }

        public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }

        public string ActiveVersionIndexSourceExpression { get; set; }
        public EvalInfo ActiveVersionIndexEvalInfo { get; set; }
        public FieldInfo ActiveVersionNameFieldInfo { get; set; }

        public int VersionCount { get; set; }

        /// <summary>
        /// Both settings follow ShowInExecutionLog, so the set appears in the log and detail stats
        /// exactly when it is shown in the execution log.
        /// </summary>
        public override bool ShowRuleValueChangeMessage { get { return ShowInExecutionLog; } }
        public override bool ShowAsElementInDetailStats { get { return this.ShowInExecutionLog; } }

        protected override string GetIconName()
        {
            // Borrows the tree icon of the associated source definition, such as a language rule's
            // icon; null when no source definition is attached.
            return AssociatedSourceDefInfo == null ? null : ((IVisualDisplayInfo)AssociatedSourceDefInfo).TreeIconName;
        }

        /// <summary>
        /// Lazy walk: default logic first, then versions 0 through VersionCount - 1 in index order.
        /// </summary>
        private IEnumerable<ILogicInfo> GetAllMyChildren()
        {
            foreach (var child in DefaultLogic)
            {
                yield return child;
            }
            for (int i = 0; i < this.VersionCount; i++)
            {
                foreach (var child in this.VersionedLogic(i))
                {
                    yield return child;
                }
            }
        }

        ContainerInfo ILogicalContainerInfo.ContainerInfo
        {
            get { return ParentContainer; }
        }

        /// <summary>
        /// Group keys such as DefaultLogic or the version keys never become part of a child's full
        /// name.
        /// </summary>
        bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
        {
            return false;
        }

        /// <summary>
        /// The set adds no container policy of its own; parallelism, dependency ownership and child
        /// defaults all come from the logical parent.
        /// </summary>
        bool ILogicalContainerInfo.ChildrenCanOwnDependencies
        {
            get { return LogicalParentContainer.ChildrenCanOwnDependencies; }
        }

        bool ILogicalContainerInfo.ChildrenCanRunInParallel
        {
            get { return LogicalParentContainer.ChildrenCanRunInParallel; }
        }

        ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel
        {
            get { return LogicalParentContainer.DefaultChildExecutionModel; }
        }

        LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole
        {
            get { return LogicalParentContainer.DefaultChildLogicDependencyRole; }
        }

        /// <summary>
        /// New children go into the parent container's value table, tagged with this set as owner
        /// and with the given group key.
        /// </summary>
        T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
        {
            return ParentContainer.Values.AddNew<T>(this, logicGroupKey);
        }

        string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
        {
            // For example, a RightHandElementId of "Rules/Tax" and a child named "Rate" give
            // "Rules/Tax/Rate".
            return string.Format("{0}/{1}", ((IExecutableInfo)this).RightHandElementId, forChildValueInfo.Name);
        }

        /// <summary>
        /// Used both as the one-time name override for the default logic during loading and as its
        /// label in the debug items.
        /// </summary>
        public string DefaultVersionName
        {
            get { return "Default"; }
        }

        /// <summary>
        /// Yields the overrides text only when overrides exist, then the default logic, then one
        /// item per version labelled "Version0", "Version1" and so on.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            if (OverriddenVersionDateExpressions != null)
            {
                yield return new LogicDebugItem("OverriddenVersionDateExpressions", OverriddenVersionDateExpressions.ToString());
            }
            yield return new LogicDebugItem(DefaultVersionName, DefaultLogic);
            for (var i = 0; i < VersionCount; i++)
                yield return new LogicDebugItem("Version" + i, VersionedLogic(i));
        }

        /// <summary>
        /// Formulas set on this element take precedence over whatever the base lookup would return.
        /// </summary>
        public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
        {
            if (OverriddenVersionDateExpressions != null)
            {
                return OverriddenVersionDateExpressions;
            }

            return base.GetVersionSelectionFormulas(engine);
        }

        /// <summary>
        /// Children are built default first, then by version index. The active index expression is
        /// compiled only when VersionCount is above zero, so without versions
        /// ActiveVersionIndexEvalInfo is not assigned here.
        /// </summary>
        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            FunctionId = FunctionIds.LogicVersionSetFunction;

            base.Build(engine, taskFrame);

            engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), this, OverriddenVersionDateExpressions);

            foreach (var xfInfo in this.DefaultLogic)
            {
                engine.BuildInfo(taskFrame, xfInfo);
            }

            if (HasVersions)
            {
                for (var i = 0; i < VersionCount; i++)
                {
                    foreach (var xfInfo in VersionedLogic(i))
                    {
                        engine.BuildInfo(taskFrame, xfInfo);
                    }
                }
                ActiveVersionIndexEvalInfo = engine.BuildEvalInfo(taskFrame, this, ActiveVersionIndexSourceExpression);
            }
        }

        IEnumerable<ILogicInfo> ILogicVersionSetInfo.DefaultLogic { get { return DefaultLogic.Cast<ILogicInfo>(); } }

        public IEnumerable<LogicInfo> DefaultLogic
        {
            get
            {
                // Queried on every access, not cached, so each call reflects the table's current
                // contents.
                return ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.DefaultLogic);
            }
        }

        IEnumerable<ILogicInfo> ILogicVersionSetInfo.VersionedLogic(int versionIndex) { return VersionedLogic(versionIndex).Cast<ILogicInfo>(); }

        public IEnumerable<LogicInfo> VersionedLogic(int versionIndex)
        {
            // Uses the same GetVersionKey call as the loader, so a version index here matches the
            // position in which that version was loaded.
            return ParentContainer.Values.GetChildLogicFor(this, LogicDefLoader.GetVersionKey(versionIndex));
        }
        
        public bool HasVersions
        {
            get { return this.VersionCount > 0; }
        }

        public static class LogicGroupKeys
        {
            public const string DefaultLogic = "DefaultLogic";
        }

        /// <summary>
        /// Yields nothing when FailedToAdd returns true for this InfoId.
        /// </summary>
        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            if (checkList.FailedToAdd(InfoId))
                yield break;

            // The set exposes no names of its own; names come only from the logical parent, and
            // only when the lookup is not local-only.
            if (localOnly)
                yield break;

            foreach (var node in LogicalParentContainer.GetResolvableNames(checkList, localOnly, matchingName))
            {
                yield return node;
            }
        }

        /// <summary>
        /// Returns the array filled in by the loader; it stays null until that loader has run.
        /// </summary>
        public IEnumerable<string> GetVersionNames()
        {
            return _versionNames;
        }

        private string[] _versionNames;

        /// <summary>
        /// Produces no event of its own; the frame is passed through unchanged.
        /// </summary>
        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            yield return TraceEventFrameSet.Passthrough(frame);
        }

        public static class VersionedLogicContainerDefLoader
        {
            public static void LoadVersionedLogicContainerDef<T>(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, T versionedSourceRuleDef, Action<BuildTaskFrame, LogicDefLoadContext, T> loadTransformedDefaultLogic) where T : RuleElementDef
            {
                // The info is added under the caller's context, so the set sits where the rule
                // itself would have been.
                var result = loadContext.AddChildInfo<LogicVersionSetInfo>(versionedSourceRuleDef);

                // The cast throws InvalidCastException when T does not implement
                // IContainsContextVersionSettings.
                result.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, loadContext.InfoLoadEngine, (IContainsContextVersionSettings)versionedSourceRuleDef);

                // The field name is the set's name prefixed with "_ActiveVersion_", made unique by
                // the rule app; for a set named Tax that is "_ActiveVersion_Tax" or a variant of
                // it when that name is taken.
                string versionIndexFieldName = loadContext.InfoLoadEngine.BuildEngine.RuleAppInfo.GetNextUniqueValueName("_ActiveVersion_" + result.Name);
                // The string field is added to the parent container rather than to the set, and is
                // flagged below as the system active-version-name field.
                result.ActiveVersionNameFieldInfo = FieldDefLoader.AppendNewFieldInfo(result.ParentContainer, versionIndexFieldName, loadContext.InfoLoadEngine.DataTypes.String);
                result.ActiveVersionNameFieldInfo.SystemFieldType = SystemFieldType.ActiveVersionNameField;
                result.ActiveVersionNameFieldInfo.IsSystemField = true;

                var defaultLogicLoadContext = loadContext.ForChildLogicContainer(result, LogicGroupKeys.DefaultLogic);

                string defaultVersionName = result.DefaultVersionName;
                defaultLogicLoadContext.SetOneTimeNameOverride(defaultVersionName, out defaultLogicLoadContext);

                loadTransformedDefaultLogic(currentTaskFrame, defaultLogicLoadContext, versionedSourceRuleDef);

                // Counts every version, including those with no rule element, so group keys and
                // builder entries stay aligned with positions in the Versions list.
                var versionIndex = 0;

                // The builder takes its selection mode from the rule app's version selection
                // formulas, not from any overrides set above.
                var versionEffectiveDateBuilder = new GetVersionBuilder(loadContext.InfoLoadEngine.RuleAppInfo.VersionSelectionFormulas.VersionSelectionMode);
                
                foreach (RuleElementVersion sourceRuleDefVersion in versionedSourceRuleDef.Versions)
                {
                    // Appended before the null check, so a version without logic still contributes
                    // its name and dates to the selection expression.
                    versionEffectiveDateBuilder.AppendVersion(sourceRuleDefVersion.Name, sourceRuleDefVersion.EffectiveDate, sourceRuleDefVersion.ImplementedDate);

                    var childLoadContext = loadContext.ForChildLogicContainer(result, LogicDefLoader.GetVersionKey(versionIndex));
                    if (sourceRuleDefVersion.RuleElement != null)
                    {
                        // A version of the wrong element type throws a BuildException, which ends
                        // this loader before the remaining versions are loaded.
                        if (sourceRuleDefVersion.RuleElement is T == false)
                        {
                            throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage(string.Format("Version '{0}' does not match is not expected type '" + typeof(T).Name + "'", sourceRuleDefVersion.Name)));
                        }

                        using (var versionTaskFrame = currentTaskFrame.BeginFrame("Load Version", sourceRuleDefVersion))
                        {
                            // InvokeWithErrorCheck runs LoadLogic with the version's name as the
                            // override, inside a task frame named for that version.
                            versionTaskFrame.InvokeWithErrorCheck(LoadLogic, currentTaskFrame, childLoadContext, sourceRuleDefVersion.RuleElement, sourceRuleDefVersion.Name);
                        }
                    }

                    versionIndex++;
                }

                // With three versions, VersionCount becomes 3 and the versioned children sit under
                // the keys for indices 0, 1 and 2.
                result.VersionCount = versionIndex;
                result._versionNames = versionEffectiveDateBuilder.GetVersionNames().ToArray();
                result.ActiveVersionIndexSourceExpression = versionEffectiveDateBuilder.ToString();
            }

            /// <summary>
            /// Enables name auto-repair first, then applies the version name as a one-time
            /// override, and loads the element under that context.
            /// </summary>
            private static void LoadLogic(BuildTaskFrame parentTaskFrame, LogicDefLoadContext loadContext, RuleElementDef ruleElementDef, string nameOverride)
            {
                loadContext.SetAutoRepairElementNameProblems(true, out loadContext);

                loadContext.SetOneTimeNameOverride(nameOverride, out var childContext);

                LogicDefLoader.LoadLogicElement(parentTaskFrame, childContext, ruleElementDef);
            }
        }

        /// <summary>
        /// Filled on first access from the default logic and every version, with nulls and rule set
        /// parameter infos removed. It is never reset, so children added later are not reflected.
        /// </summary>
        private IEnumerable<ILogicInfo> _cachedChildLogicElements_ExcludingParameters;
        IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters
        {
            get
            {
                if (_cachedChildLogicElements_ExcludingParameters == null)
                {
                    var elements = new List<ILogicInfo>();
                    elements.AddRange(DefaultLogic.Cast<ILogicInfo>());
                    for (var i = 0; i < VersionCount; i++)
                        elements.AddRange(VersionedLogic(i).Cast<ILogicInfo>());
                    _cachedChildLogicElements_ExcludingParameters = elements.Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray();
                }
                return _cachedChildLogicElements_ExcludingParameters;
            }
        }
        /// <summary>
        /// Unlike the list above, this is recomputed from the parent container on every call.
        /// </summary>
        IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements() => ParentContainer.Values.GetChildElementsUnder(this);
    }
}
