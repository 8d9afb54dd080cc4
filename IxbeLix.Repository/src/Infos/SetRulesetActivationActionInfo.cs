/*
 * Compiles an action that switches a ruleset on or off, and renders its trace. The loaders copy
 * the target name, the on/off flag and whether the target is an instance. Build then resolves the
 * name either to a ruleset definition or to an evaluation that yields a ruleset instance, and it
 * accepts only rulesets whose execution model is not Explicit. The four private getters split the
 * resolved target by the on/off flag, so AppendInfoUsages can record activates versus deactivates
 * usages. GenerateTraceEvent labels the trace event from the runtime IsActive argument.
 */
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Infos
{
    #region Interface

    internal partial interface ISetRulesetActivationActionInfo : IActionInfo
    {
        string TargetRulesetName { get; set; }
    }

    #endregion Interface

    #region Info Object
    internal class SetRulesetActivationActionInfo : ActionInfo, ISetRulesetActivationActionInfo
    {
        /// <summary>
        /// Trace details read two arguments from the runtime frame. The IsActive callback replaces
        /// the activity type set in GenerateTraceEvent: a child result of exactly "true" keeps
        /// ActivateRuleSetAction, and any other text, such as "false" or "True", gives
        /// DeactivateRuleSetAction.
        /// </summary>
        private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = new[]
                                                                                       {
                                                                                           new EvaluationDetailConfig(LogicInfoArgument.TargetRuleSet, EvaluationDetailType.Attribute, TraceLiterals.TargetRuleSet),
                                                                                           new EvaluationDetailConfig(LogicInfoArgument.IsActive, EvaluationDetailType.Attribute, TraceLiterals.IsActive, (parentTraceEvent, childFrame) =>
                                                                                           {
                                                                                               parentTraceEvent.ActivityType = childFrame.Result == "true"
                                                                                                                                   ? TraceActivityType.ActivateRuleSetAction
                                                                                                                                   : TraceActivityType.DeactivateRuleSetAction;
                                                                                           })
                                                                                       };

        #region Info Object members
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Each target is reported under the usage that matches SetIsActiveToValue, and the
        /// opposite getter returns null. Build fills at most one of TargetRulesetInfo and
        /// TargetRuleSetInstanceEvalInfo, so for a built action the other pair of getters also
        /// yields null.
        /// </summary>
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage(this, InfoUsageType.Activates, this.ActivatedRuleSet);
            infoUsageTable.AddUsage(this, InfoUsageType.Deactivates, this.DeactivatedRuleSet);
            infoUsageTable.AddUsage(this, InfoUsageType.Activates, this.ActivatedRuleSetEval);
            infoUsageTable.AddUsage(this, InfoUsageType.Deactivates, this.DeactivatedRuleSetEval);
        }
        #endregion Info Object members

        #region Action Info members

        IRuleSetInfo ISetRulesetActivationActionInfo.TargetRulesetInfo
        {
            get { return this.TargetRulesetInfo; }
        }



        IEvalInfo ISetRulesetActivationActionInfo.TargetRuleSetInstanceEvalInfo
        {
            get { return this.TargetRuleSetInstanceEvalInfo; }
        }

        /// <summary>
        /// True for activate actions and false for deactivate actions, as set by the two loader
        /// methods. It drives the icon, the usage kind and the four target getters.
        /// </summary>
        public bool SetIsActiveToValue { get; set; }

        public string TargetRulesetName { get; set; }

        [InternalOnly]
        public RuleSetInfo TargetRulesetInfo { get; set; }

        [InternalOnly]
        public EvalInfo TargetRuleSetInstanceEvalInfo { get; set; }

        /// <summary>
        /// When true, the target name is built as an expression that gives a ruleset instance. When
        /// false, it is looked up as a ruleset definition.
        /// </summary>
        public bool SetActivationByInstance { get; set; }

        protected override string GetIconName()
        {
            return this.SetIsActiveToValue ? "ActivateRuleSet" : "DeactivateRuleSet";
        }

        #endregion Action Info members

        #region Logic Info Members

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            return base.GetLogicDebugItems().Union(new[]
                                                       {
                                                           new LogicDebugItem("TargetRulesetInfo", this.TargetRulesetInfo),
                                                           new LogicDebugItem("TargetRuleSetInstanceEvalInfo", this.TargetRuleSetInstanceEvalInfo),
                                                           new LogicDebugItem("SetActivationByInstance", this.SetActivationByInstance)
                                                       });
        }
        #endregion Logic Info Members

        #region Info Object build members

        /// <summary>
        /// Any BuildException from the target checks is recorded as an authoring error on the
        /// TargetRuleset property instead of escaping, so a bad target leaves the action with no
        /// resolved target while Build still returns normally.
        /// </summary>
        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);

            this.DataType = engine.DataTypes.Boolean;
            this.FunctionId = FunctionIds.SetRulesetActivationActionFunction;

            try
            {
                // A null, empty or whitespace-only name fails before either resolution path runs.
                if (string.IsNullOrWhiteSpace(this.TargetRulesetName))
                {
                    throw new BuildException(AuthoringErrorMessages.Factory.PropertyIsBlank("TargetRuleset"));
                }

                if (this.SetActivationByInstance)
                {
                    this.ResolveTargetRulesetNameAsRulesetInstance(engine, taskFrame);
                }
                else
                {
                    this.ResolveTargetRulesetNameAsRulesetInfo(engine);
                }
            }
            catch (BuildException bex)
            {
                engine.RecordAuthoringError(this, "TargetRuleset", bex);
            }
        }

        /// <summary>
        /// Both resolution paths call this. A ruleset whose ExecutionModel is Explicit is rejected,
        /// and every other model passes.
        /// </summary>
        private static void ValidateAutoFireRuleSet(RuleSetInfo ruleSet)
        {
            if (ruleSet.ExecutionModel == ExecutionModel.Explicit)
            {
                throw new BuildException(AuthoringErrorMessages.Factory.ActivationTargetRulesetMustBeAutoFire(ruleSet.Name));
            }
        }

        private void ResolveTargetRulesetNameAsRulesetInstance(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            // The name is compiled as an expression in this action's own schema context. The
            // returned check pairs the ruleset definition the expression reaches with its inner
            // evaluation, and the definition is validated before the evaluation is kept.
            var checkedEvalToRulesetInfo = engine.BuildEvalInfoToRuleset(taskFrame, EvalSchemaContext.NewFromSource(this), this.TargetRulesetName);
            ValidateAutoFireRuleSet(checkedEvalToRulesetInfo.RuleSetInfo);

            // Only the wrapped evaluation, turned into an element evaluation, is stored;
            // TargetRulesetInfo is not assigned on this path.
            this.TargetRuleSetInstanceEvalInfo = engine.BuildEvalToElement(checkedEvalToRulesetInfo.InnerEvalInfo);
        }

        private void ResolveTargetRulesetNameAsRulesetInfo(BuildEngine engine)
        {
            RuleSetInfo ruleSet;
            // A name relative to the parent container is tried first, so it wins over an absolute
            // match of the same text. The absolute pattern is only the fallback.
            if (engine.RuleAppInfo.TryResolveToRulesetInfoByRelativePattern(this.TargetRulesetName, this.ParentContainer, out ruleSet))
            {
                this.TargetRulesetInfo = ruleSet;
            }
            else if (engine.RuleAppInfo.TryResolveToRulesetInfoByAbsolutePattern(this.TargetRulesetName, out ruleSet))
            {
                this.TargetRulesetInfo = ruleSet;
            }
            else if (engine.RuleAppInfo.GetIndependentRuleSetByName(this.TargetRulesetName) != null)
            {
                // Reached only when neither pattern resolves. A name that matches an independent
                // ruleset gets this dedicated message instead of the generic unresolved one.
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage(string.Format("Target '{0}' is an independent ruleset.  Independent rulesets are not supported by this action", this.TargetRulesetName)));
            }
            else
            {
                throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToARuleset(this.TargetRulesetName));
            }

            // Runs only after one of the two patterns matched, since the other branches throw.
            ValidateAutoFireRuleSet(this.TargetRulesetInfo);
        }
        #endregion Info Object build members

        #region Trace Events & Execution/Debug Counts

        /// <summary>
        /// With SetIsActiveToValue true, ActivatedRuleSet returns the target and DeactivatedRuleSet
        /// returns null; when it is false, the reverse holds. The Eval pair below splits the
        /// instance evaluation the same way.
        /// </summary>
        private RuleSetInfo ActivatedRuleSet
        {
            get { return this.SetIsActiveToValue ? this.TargetRulesetInfo : null; }
        }

        private RuleSetInfo DeactivatedRuleSet
        {
            get { return this.SetIsActiveToValue ? null : this.TargetRulesetInfo; }
        }

        private EvalInfo ActivatedRuleSetEval
        {
            get { return this.SetIsActiveToValue ? this.TargetRuleSetInstanceEvalInfo : null; }
        }

        private EvalInfo DeactivatedRuleSetEval
        {
            get { return this.SetIsActiveToValue ? null : this.TargetRuleSetInstanceEvalInfo; }
        }

        private static class TraceLiterals
        {
            public const string TargetRuleSet = "Target RuleSet";
            public const string IsActive = "Is Active";       
        }

        /// <summary>
        /// The event starts as ActivateRuleSetAction with the frame's Value as its result. The
        /// IsActive detail callback then sets the final activity type from the runtime argument.
        /// </summary>
        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            TraceEvent traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame,
                                                      TraceActivityType.ActivateRuleSetAction, null,
                                                      frame.Value, false, languageRuleDefId, legacyDecisionTableDefId);

            return EvalInfo.GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, false, true, EvaluationDetailConfigs);
        }

        #endregion Trace Events & Execution/Debug Counts

        internal class SetRuleSetActivationDefLoader
        {
            /// <summary>
            /// Both loaders stop without adding an info when the element name check or the
            /// optimization check fails. Otherwise they differ only in the value stored in
            /// SetIsActiveToValue.
            /// </summary>
            public static void LoadActivateRulesetActionDef(LogicDefLoadContext loadContext, ActivateRuleSetActionDef actionDef)
            {
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_IsValidElementName(actionDef.Name, false, actionDef, "ActivateRuleset")) return;
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef)) return;

                var info = loadContext.AddChildInfo<SetRulesetActivationActionInfo>(actionDef);
                info.FunctionId = FunctionIds.SetRulesetActivationActionFunction;
                info.TargetRulesetName = actionDef.Target;
                info.SetIsActiveToValue = true;
                // Any activation type other than ByInstance means the target is resolved as a
                // ruleset definition.
                info.SetActivationByInstance = actionDef.ActivationType == RuleSetActivationType.ByInstance;
            }


            public static void LoadDeactivateRulesetActionDef(LogicDefLoadContext loadContext, DeactivateRuleSetActionDef actionDef)
            {
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_IsValidElementName(actionDef.Name, false, actionDef, "ActivateRuleset")) return;
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef)) return;

                var info = loadContext.AddChildInfo<SetRulesetActivationActionInfo>(actionDef);
                info.FunctionId = FunctionIds.SetRulesetActivationActionFunction;
                info.TargetRulesetName = actionDef.Target;
                info.SetIsActiveToValue = false;
                info.SetActivationByInstance = actionDef.ActivationType == RuleSetActivationType.ByInstance;
            }
        }

    }
    #endregion Info Object
}
