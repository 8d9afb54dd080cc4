/*
 * Runs a chosen ruleset against each member of a collection, with an optional member filter and an
 * optional set of arguments. The loader copies the collection, filter and ruleset formulas and the
 * argument source expressions from the definition into the info. Build then compiles them in
 * order: the target collection, a check that its members are containers, a collection read with an
 * optional filter, an execute-ruleset step run per member, and argument binding. Build stores the
 * resulting read in Action only when every step succeeds. The argument collection belongs to the
 * action, is created in Initialize, and keeps a cached read-only view that is dropped on each
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System.Collections;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view over a snapshot list of arguments, handed out through the ReadOnly property
    /// of the mutable collection.
    /// </summary>
    internal class ReadOnlyExecuteMemberRuleSetActionInfoArgumentsCollection : ReadOnlyInfoCollection<IExecuteRuleSetArgumentInfo>, IExecuteMemberRuleSetActionInfoArgumentsCollection
    {
        internal ReadOnlyExecuteMemberRuleSetActionInfoArgumentsCollection(List<IExecuteRuleSetArgumentInfo> inner)
            : base(inner) { }
    }

    /// <summary>
    /// Mutable argument list owned by one ExecuteMemberRuleSetActionInfo; every change is reported
    /// back to that owner.
    /// </summary>
    internal class ExecuteMemberRuleSetActionInfoArgumentsCollection : InfoCollection<ExecuteRuleSetArgumentInfo, IExecuteRuleSetArgumentInfo>
    {
        public ExecuteMemberRuleSetActionInfo ExecuteMemberRuleSetActionInfo { get; private set; }
        #region Read-Only Copies
        /// <summary>
        /// Cached read-only wrapper; null means it must be rebuilt on the next ReadOnly access.
        /// </summary>
        private ReadOnlyExecuteMemberRuleSetActionInfoArgumentsCollection _readOnlyCopy;
        #endregion

        /// <summary>
        /// Takes its provider from the parent, so the parent's provider must already be available
        /// when this collection is constructed.
        /// </summary>
        public ExecuteMemberRuleSetActionInfoArgumentsCollection(ExecuteMemberRuleSetActionInfo parentInfo) : base(parentInfo.Provider, null)
        {
            this.ExecuteMemberRuleSetActionInfo = parentInfo;
        }
        public ReadOnlyExecuteMemberRuleSetActionInfoArgumentsCollection ReadOnly
        {
            get
            {
                // Builds the wrapper lazily from a fresh snapshot of the current contents, so
                // repeated reads between changes share one object.
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyExecuteMemberRuleSetActionInfoArgumentsCollection(this.ToReadOnlyList());
            }
                return _readOnlyCopy;
            }
        }
        protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            // Any change, including a removal, sets the owner's flag to true; this code never sets
            // it back to false.
            this.ExecuteMemberRuleSetActionInfo.Arguments_HasMembers = true;
            // Drops the cached snapshot so the next ReadOnly read reflects the change.
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
    }
}

    internal class ExecuteMemberRuleSetActionInfo : ActionInfo, IExecuteMemberRuleSetActionInfo
    {

        private ExecuteMemberRuleSetActionInfoArgumentsCollection _arguments;

        protected override void Initialize()
        {
            base.Initialize();
            // Created after base initialization, because the collection constructor reads this
            // info's Provider.
            this._arguments = new ExecuteMemberRuleSetActionInfoArgumentsCollection(this);
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.Action);
            // Arguments are consumed as well, because their value expressions are evaluated when
            // the member ruleset runs.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.Arguments.Cast<IInfo>());
        }



        #region Public properties

        IEvalInfo IExecuteMemberRuleSetActionInfo.Action
        {
            get { return this.Action; }
        }

        /// <summary>
        /// Holds the compiled collection read with its per-member ruleset action; it stays unset if
        /// Build stops at an authoring error.
        /// </summary>
        public EvalInfo Action { get; set; }
        public string TargetCollectionExpression { get; set; }
        public string MemberRuleSetExpression { get; set; }
        public string MemberFilterExpression { get; set; }

        public ExecuteMemberRuleSetActionInfoArgumentsCollection Arguments
        {
            get { return this._arguments; }
        }

        public bool Arguments_HasMembers { get; set; }

        /// <summary>
        /// Filled in during Build once the member ruleset expression has resolved.
        /// </summary>
        public RuleSetInfo TargetRuleSetInfo { get; set; }

        #endregion

        protected override string GetIconName()
        {
            return "ExecuteRuleSet";
        }

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            // Union adds the Action item to the base items and skips any duplicate.
            return base.GetLogicDebugItems().Union(new LogicDebugItem[]
      {
           new LogicDebugItem("Action", this.Action)
      });
        }

        /// <summary>
        /// Used as a callback so the engine can build the filter in whichever schema context it
        /// supplies; failures are recorded under the "MemberFilter" aspect.
        /// </summary>
        protected EvalInfo BuildMemberFilterEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext)
        {
            Func<EvalInfo> building = delegate
            {
                return engine.BuildEvalInfo(taskFrame, evalSchemaContext, this.MemberFilterExpression);
            };

            return engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "MemberFilter", building);
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);
            this.DataType = engine.DataTypes.Boolean;
            this.FunctionId = FunctionIds.ExecuteMemberRuleSetActionFunction;
            var globalSourceSchemaContext = EvalSchemaContext.NewFromSource(this);
            var targetEvalInfo = engine.BuildEvalInfoToCollectionWithErrorCheck(taskFrame, this, "TargetCollection",
                                                                                globalSourceSchemaContext,
                                                                                this.TargetCollectionExpression);
            // The engine has already recorded the problem, so Build stops and Action stays unset.
            if (targetEvalInfo.HasAuthoringError)
            {
                return;
            }

            var targetColInfo = targetEvalInfo.ResultDataType.ToCollectionInfo();
            // Rulesets run only against container members, so, for example, a collection of plain
            // numbers is rejected with an authoring error.
            if ((targetColInfo.MemberDataType is ContainerInfo) == false)
            {
                engine.RecordAuthoringError(this, "TargetCollection",
                                            AuthoringErrorMessages.Factory.
                                                CollectionDoesNotSupportRulesetsOnMembers(
                                                this.TargetCollectionExpression));
                return;
            }

            Func<BuildEngine, BuildTaskFrame, EvalSchemaContext, EvalInfo> buildSubFilteredEvalFunc = null;
            // A blank or whitespace-only filter leaves the callback null, so every member is read.
            if (String.IsNullOrWhiteSpace(this.MemberFilterExpression) == false)
            {
                buildSubFilteredEvalFunc = this.BuildMemberFilterEvalInfo;
            }
            // The member name must match the name passed to BuildEvalToStackValue below, because
            // the per-member action reads the current member through it.
            var memberName = "SourceMember";
            var collectionName = "SourceCollection";
            var memberContainerInfo = (ContainerInfo)targetColInfo.MemberDataType;
            var readMembers = engine.BuildEvalToReadCollection(taskFrame, EvalSchemaContext.NewFromSource(this),
                                                               new CheckedEvalToCollection(targetEvalInfo),
                                                               buildSubFilteredEvalFunc,
                                                               collectionName, memberName);

            var memberContext = targetEvalInfo.ResultContext.GetMemberContext();
            var memberEval = engine.BuildEvalToStackValue(memberName, memberContainerInfo);
            // The ruleset expression is resolved in the member's context, so it names a ruleset of
            // the member type.
            var ruleSetEvalInfo = engine.BuildEvalInfoToExplicitRulesetWithErrorCheck(taskFrame, this,
                                                                                      "MemberRuleset",
                                                                                      EvalSchemaContext.New(memberContext),
                                                                                      this.MemberRuleSetExpression);
            if (ruleSetEvalInfo.HasAuthoringError)
            {
                return;
            }

            var memberRulesetInfo = ruleSetEvalInfo.ResultContext.ToRuleSetInfo();
            this.TargetRuleSetInfo = memberRulesetInfo;

            // Makes the current member the context in which the ruleset executes, and adds that
            // execution to the per-member actions of the collection read.
            var memberRulesetContextValueEval = engine.BuildEvalToContextValueEvalInfo(memberEval, ruleSetEvalInfo);
            var memberRulesetAction = engine.BuildEvalToExecuteRuleSet(memberRulesetContextValueEval);
            memberRulesetAction.TargetRuleSetInfo = memberRulesetInfo;
            readMembers.PerMemberActions.Add(memberRulesetAction);

            // Pairs each argument with a parameter of the target ruleset; if that fails, argument
            // values are not built and Action stays unset.
            if (
                ExecuteRuleSetActionInfo.EnsureAssociateTargetRuleSetParameterInfos(engine, this,
                                                                                    memberRulesetInfo,
                                                                                    this.Arguments) == false)
            {
                return;
            }

            // Argument values are built in this action's own source context rather than the
            // member's, and they are attached to the per-member ruleset call.
            ExecuteRuleSetActionInfo.BuildArgumentValueEvals(engine, taskFrame, this,
                                                             EvalSchemaContext.NewFromSource(this), memberRulesetAction,
                                                             this.Arguments);

            // Assigned last, so a non-null Action means every build step succeeded.
            this.Action = readMembers;
        }

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            // The trace event records the composed Action, so member ruleset runs appear as nested
            // detail.
            return EvalInfo.GenerateTraceEventAndEvaluationDetails(
                infoResolver.CreateTraceEvent(parentEventId, frame,
                                              TraceActivityType.ExecuteMemberRuleSetAction,
                                              null, null, false, languageRuleDefId, legacyDecisionTableDefId), frame,
                infoResolver, languageRuleDefId, true, true,
                new EvaluationDetailConfig(LogicInfoArgument.Action, EvaluationDetailType.ComposedAction));
        }

        public override string ToString()
        {
            var listVar = this.TargetCollectionExpression;
            var ruleSetExpression = this.MemberRuleSetExpression;
            var filterExpression = this.MemberFilterExpression;

            // The filter is passed as a third function argument only when it is non-blank.
            if (!String.IsNullOrWhiteSpace(filterExpression))
            {
                return base.ToString() + "->" + FunctionEvalInfo.RenderToFunctionString("ExecuteMemberRulesets", listVar,
                                                                                        ruleSetExpression,
                                                                                        filterExpression);
            }
            return base.ToString() + "->" + FunctionEvalInfo.RenderToFunctionString("ExecuteMemberRulesets", listVar,
                                                                                    ruleSetExpression);
        }
    
        /// <summary>
        /// Always true, because the action holds a nested ruleset execution.
        /// </summary>
        public override Boolean ContainsChildLogic
        {
            get { return true; }
        }


    internal class ExecuteMemberRuleSetActionDefLoader
    {
        public static void LoadExecuteMemberRuleSetActionDef(LogicDefLoadContext loadContext, ExecuteMemberRuleSetActionDef actionDef)
        {
            var checkers = loadContext.InfoLoadEngine.AuthoringErrorCheckers;
            // If the check fails, no info is added for this definition.
            if (checkers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef) == false) return;

            var actionInfo = loadContext.AddChildInfo<ExecuteMemberRuleSetActionInfo>(actionDef);
            // Parts missing from the definition leave their expressions null, and Build then
            // handles them as blank.
            if (actionDef.Collection != null)
            {
                actionInfo.TargetCollectionExpression = actionDef.Collection.BuildFormattedRuleFormula();
            }
            if (actionDef.FilteredBy != null)
            {
                actionInfo.MemberFilterExpression = actionDef.FilteredBy.BuildFormattedRuleFormula();
            }
            if (actionDef.RuleSet != null)
            {
                actionInfo.MemberRuleSetExpression = actionDef.RuleSet.BuildFormattedRuleFormula();
            }

                    // Each parameter value becomes a new argument created by the collection's
                    // AddNew, which also raises the change notification.
                    ExecuteRuleSetActionInfo.ExecuteActionDefLoader.LoadArgumentSourceExpressions(() => actionInfo.Arguments.AddNew(), actionDef.ParameterValues);
                }
    }}
}
