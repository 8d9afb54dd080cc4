/*
 * Builds the constraint check for one field and reports its outcome in traces. The nested loader
 * creates the action and sorts the field's constraint definitions into the allow and deny
 * collections. Build then compiles the message, the target field reads, each constraint and, when
 * retractable, a paired retraction value; it relies on the message source and has-members flags
 * that loading leaves behind. The two collection classes set their parent's has-members flag on
 * every change and drop their cached read-only view. GenerateTraceEvent scans the child trace
 * frames and emits a Constraint event only when the field's invalid state was set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using IxbeLix.Repository.Constraints;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    #region Partial Class |  CheckConstraintsActionInfoAllowConstraintsCollection  |

    /// <summary>
    /// Allowed-value constraints for one check action; a change marks the parent as having allow
    /// constraints and drops the cached read-only view.
    /// </summary>
    internal class CheckConstraintsActionInfoAllowConstraintsCollection
        : InfoCollection<FieldConstraintInfo, IFieldConstraintInfo>
    {
        /// <summary>
        /// Null until ReadOnly is first read, and set back to null on every change.
        /// </summary>
        private ReadOnlyCheckConstraintsActionInfoAllowConstraintsCollection _readOnlyCopy;

        #region Properties

        public CheckConstraintsActionInfo CheckConstraintsActionInfo { get; private set; }

        public ReadOnlyCheckConstraintsActionInfoAllowConstraintsCollection ReadOnly
        {
            // The view is built from ToReadOnlyList on first read and reused until the next
            // change, so repeated reads between edits return the same object.
            get { return _readOnlyCopy ?? (_readOnlyCopy = new ReadOnlyCheckConstraintsActionInfoAllowConstraintsCollection(ToReadOnlyList())); }
        }

        #endregion

        /// <summary>
        /// The base collection takes the provider the parent holds at this moment, so the parent
        /// needs its provider before Initialize creates this collection.
        /// </summary>
        public CheckConstraintsActionInfoAllowConstraintsCollection(CheckConstraintsActionInfo parentInfo) : base(parentInfo.Provider)
        {
            CheckConstraintsActionInfo = parentInfo;
        }

        #region Overrides

        protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            // The flag is only ever set to true here, on removals as well as additions; emptying
            // the collection leaves it true.
            CheckConstraintsActionInfo.AllowConstraints_HasMembers = true;
            // Clearing the cache makes the next ReadOnly read rebuild the view from the current
            // contents.
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

        #endregion
    }

    #endregion

    #region Partial Class |  CheckConstraintsActionInfoDenyConstraintsCollection  |

    /// <summary>
    /// Denied-value constraints, following the same caching and flag rules as the allow collection.
    /// </summary>
    internal class CheckConstraintsActionInfoDenyConstraintsCollection
        : InfoCollection<FieldConstraintInfo, IFieldConstraintInfo>
    {
        private ReadOnlyCheckConstraintsActionInfoDenyConstraintsCollection _readOnlyCopy;

        #region Properties

        public CheckConstraintsActionInfo CheckConstraintsActionInfo { get; private set; }

        public ReadOnlyCheckConstraintsActionInfoDenyConstraintsCollection ReadOnly
        {
            // Cached the same way as the allow view, in a separate field, so a change to one list
            // never rebuilds the other's view.
            get { return _readOnlyCopy ?? (_readOnlyCopy = new ReadOnlyCheckConstraintsActionInfoDenyConstraintsCollection(ToReadOnlyList())); }
        }

        #endregion

        public CheckConstraintsActionInfoDenyConstraintsCollection(CheckConstraintsActionInfo parentInfo) : base(parentInfo.Provider)
        {
            CheckConstraintsActionInfo = parentInfo;
        }

        #region Overrides

        protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            // Only the deny flag is touched; the allow flag keeps its own value.
            CheckConstraintsActionInfo.DenyConstraints_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

        #endregion
    }

    #endregion

    #region Partial Class  |  CheckConstraintsActionInfo  |

    internal partial class CheckConstraintsActionInfo
    {
        private CheckConstraintsActionInfoAllowConstraintsCollection _allowConstraints;
        private CheckConstraintsActionInfoDenyConstraintsCollection _denyConstraints;

        #region Overrides

        /// <summary>
        /// Base initialization runs first, then both lists are replaced with empty ones, so running
        /// this again discards earlier constraints.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            _allowConstraints = new CheckConstraintsActionInfoAllowConstraintsCollection(this);
            _denyConstraints = new CheckConstraintsActionInfoDenyConstraintsCollection(this);
        }

        #endregion
    }

    #endregion

    internal partial class CheckConstraintsActionInfo : ActionInfo, ICheckConstraintsActionInfo, ISupportAutoRetract
    {
        #region Properties

        ILogicInfo ICheckConstraintsActionInfo.RetractionLogic { get { return RetractionLogic; } }
        /// <summary>
        /// Interface consumers receive read-only snapshots rather than the editable collections.
        /// </summary>
        ICheckConstraintsActionInfoAllowConstraintsCollection ICheckConstraintsActionInfo.AllowConstraints { get { return AllowConstraints.ReadOnly; } }
        ICheckConstraintsActionInfoDenyConstraintsCollection ICheckConstraintsActionInfo.DenyConstraints { get { return DenyConstraints.ReadOnly; } }
        /// <summary>
        /// These expose the concrete eval infos, which stay null until Build assigns them and
        /// remain null if Build stops on an error.
        /// </summary>
        IEvalInfo ICheckConstraintsActionInfo.NotAllowedValueMessageEval { get { return NotAllowedValueMessageEval; } }
        IEvalInfo ICheckConstraintsActionInfo.TargetFieldEvalInfo { get { return TargetFieldEvalInfo; } }
        IEvalInfo ICheckConstraintsActionInfo.TargetIsInvalidFieldEvalInfo { get { return TargetIsInvalidFieldEvalInfo; } }

        public string TargetSourceExpression { get; set; }

        /// <summary>
        /// Copied from the load context by the loader; Build reads it to decide whether to add the
        /// retraction value.
        /// </summary>
        public bool IsAutoRetractable { get; set; }

        /// <summary>
        /// Assigned only by Build when the action is auto-retractable; otherwise it stays null.
        /// </summary>
        public LogicInfo RetractionLogic { get; set; }

        public CheckConstraintsActionInfoAllowConstraintsCollection AllowConstraints
        {
            get { return _allowConstraints;  }
        }
        public bool AllowConstraints_HasMembers { get; set; }

        public CheckConstraintsActionInfoDenyConstraintsCollection DenyConstraints
        {
            get { return _denyConstraints;  }
        }
        public bool DenyConstraints_HasMembers { get; set; }

       /// <summary>
       /// Left null when there are no allow constraints or when building the message fails.
       /// </summary>
       public EvalInfo NotAllowedValueMessageEval { get; set; }

        /// <summary>
        /// Filled by the loader only when at least one allow constraint exists.
        /// </summary>
        public string NotAllowedValueMessageSource { get; set; }

        public FieldInfo TargetFieldInfo { get; set; }

        public EvalInfo TargetFieldEvalInfo { get; set; }

        public EvalInfo TargetIsInvalidFieldEvalInfo { get; set; }

        protected override string GetIconName()
        {
            return "Constraints";
        }

        #endregion

        #region ISupportAutoRetract Members

        /// <summary>
        /// Returns the same value as the public RetractionLogic property.
        /// </summary>
        ILogicInfo ISupportAutoRetract.RetractionLogic
        {
            get { return RetractionLogic; }
        }

        #endregion

        internal sealed class CheckConstraintsActionDefLoader
        {
            #region Methods

            /// <summary>
            /// Creates a check action for one field and splits that field's constraints into allow
            /// and deny lists by each constraint's own flag.
            /// </summary>
            public static CheckConstraintsActionInfo LoadCheckConstraintsActionDef(
                BuildTaskFrame parentTaskFrame, 
                LogicDefLoadContext loadContext, 
                FieldInfo targetFieldInfo, 
                FieldDef fieldDef)
            {
                // The action is created through the load context, so it starts out as a child
                // there before any of its fields are filled.
                CheckConstraintsActionInfo checkActionInfo = loadContext.AddChildInfo<CheckConstraintsActionInfo>();

                // The name is derived from the field; a field named Amount gives
                // Amount_ValidateConstraints.
                checkActionInfo.Name = targetFieldInfo.Name + "_ValidateConstraints";

                foreach (FieldConstraintDef constraintDef in fieldDef.Constraints)
                {
                    // Each constraint is loaded against the target field, and its own
                    // IsAllowConstraint flag picks the list it joins.
                    var c = FieldConstraintInfo.FieldConstraintDefLoader.LoadConstraint(parentTaskFrame, loadContext.InfoLoadEngine, targetFieldInfo, constraintDef);
                    if (c.IsAllowConstraint)
                        checkActionInfo.AllowConstraints.Add(c);
                    else
                        checkActionInfo.DenyConstraints.Add(c);
                }

                // A "not allowed" message is needed only when there is at least one allow
                // constraint. Without an authored message, a quoted default literal is used.
                if (checkActionInfo.AllowConstraints.Count > 0)
                {
                    // An authored formula wins whenever its text is non-empty; empty or null text
                    // falls back to the default.
                    if (!string.IsNullOrEmpty(fieldDef.AllowConstraintsMessage.FormulaText))
                    {
                        checkActionInfo.NotAllowedValueMessageSource = fieldDef.AllowConstraintsMessage.BuildFormattedRuleFormula();
                    }
                    else
                    {
                        // Quoting turns the default text into a string literal expression, so
                        // Build compiles it the same way as an authored formula.
                        checkActionInfo.NotAllowedValueMessageSource = EvalInfo.QuoteLiteral("Assigned value not an allowed value");
                    }
                }

                checkActionInfo.TargetFieldInfo = targetFieldInfo;
                // The same function id is assigned again in Build.
                checkActionInfo.FunctionId = FunctionIds.CheckConstraintsActionFunction;
                // Retractability is taken from the load context; Build uses it to decide whether a
                // paired retraction value is added.
                checkActionInfo.IsAutoRetractable = loadContext.ChildrenCanAutoRetract;

                return checkActionInfo;
            }

            #endregion
        }
    }
        #region Overrides
    internal partial class CheckConstraintsActionInfo
    {
        #endregion

        #region Methods

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            // Base usages come first, then every allow and every deny constraint is recorded as
            // consumed.
            base.AppendInfoUsages(infoUsageTable);

            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, AllowConstraints.Cast<IInfo>());
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, DenyConstraints.Cast<IInfo>());
        }

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            // The debug list keeps base items first, then the target, the message, all allow
            // constraints and all deny constraints in collection order.
            var items = base.GetLogicDebugItems().ToList();

            items.Add(new LogicDebugItem("TargetFieldInfo", TargetFieldEvalInfo));
            items.Add(new LogicDebugItem("NotAllowedValueMessageEval", NotAllowedValueMessageEval));
            items.AddRange(
                from allow in AllowConstraints
                select new LogicDebugItem("Allow ->", allow));
            items.AddRange(
                from deny in DenyConstraints
                select new LogicDebugItem("Deny ->", deny));

            return items;
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);

            // The action itself yields a Boolean whatever the field's type.
            DataType = engine.DataTypes.Boolean;

            FunctionId = FunctionIds.CheckConstraintsActionFunction;

            try
            {
                // This uses the has-members flag, which is set by the Add calls in the loader, so
                // the message source has been filled whenever this runs.
                if (AllowConstraints_HasMembers)
                {
                    // The message is compiled with this action as its context.
                    NotAllowedValueMessageEval = engine.BuildEvalInfo(taskFrame, this, NotAllowedValueMessageSource);
                }
            }
            catch (BuildException e)
            {
                // A message failure is recorded under NotAllowedValueMessage and ends Build, so
                // the target, the constraints and the retraction value are never built.
                engine.RecordAuthoringError(this, "NotAllowedValueMessage", e);
                return;
            }

            try
            {
                // Compiles a read of the field element itself, which the trace events later name.
                TargetFieldEvalInfo = engine.BuildEvalToGetElement(TargetFieldInfo);

                // Building the is-invalid evaluation also makes sure the field's invalid-state
                // info exists. Tracing later uses its InfoId to detect a failed check.
                var isInvalidFieldEvalInfo = engine.BuildEvalToIsInvalidFieldAndEnsureIsInvalidFieldInfo(engine.BuildEvalToValueInfo(TargetFieldInfo));
                // Wraps the is-invalid evaluation in an element read; GenerateTraceEvent matches
                // trace frames against the value info inside it.
                TargetIsInvalidFieldEvalInfo = engine.BuildEvalToElement(isInvalidFieldEvalInfo);

                // Allow constraints are built before deny constraints, and the first failure stops
                // both loops.
                foreach (FieldConstraintInfo constraint in AllowConstraints)
                {
                    engine.BuildInfo(taskFrame, constraint);
                }
                foreach (FieldConstraintInfo constraint in DenyConstraints)
                {
                    engine.BuildInfo(taskFrame, constraint);
                }
            }
            catch (BuildException exc)
            {
                // A failure here is recorded under Target and returns early, so no retraction
                // value is added.
                engine.RecordAuthoringError(this, "Target", exc);
                return;
            }

            // The retraction value is added to the parent container and built right away. It is
            // explicit, always active and has no dependency role, so it runs only when invoked.
            if (IsAutoRetractable)
            {
                // Adding the retraction value to the parent container's values places it beside
                // this action rather than inside it.
                RetractCheckConstraintsActionInfo retractionValue = ParentContainer.Values.AddNew<RetractCheckConstraintsActionInfo>();
                retractionValue.LogicDependencyRole = LogicDependencyRole.None;
                retractionValue.ExecutionModel = ExecutionModel.Explicit;
                retractionValue.SourceCheckConstraintsActionInfo = this;
                retractionValue.DataType = engine.DataTypes.Boolean;
                retractionValue.ActivationSetting = ActivationSetting.AlwaysActive;

                // Assigned before building so the value exists through both RetractionLogic
                // properties even if building it fails.
                RetractionLogic = retractionValue;
                engine.BuildInfo(taskFrame, RetractionLogic);
            }
        }

        /// <summary>
        /// Produces a Constraint event only if a child frame set the field's invalid state. The
        /// result lists the message of every deny condition that was true and every allow condition
        /// that was false.
        /// </summary>
        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            // Only non-passthrough children are scanned, each once, in frame order.
            ITraceFrame[] children = frame.GetNonPassthroughChildFrames().ToArray();
            // 0 means there is no ValueEvalInfo to match, so no ValueSet child can turn
            // actionResult on unless a child state id is also 0.
            int invalidFieldValueId = TargetIsInvalidFieldEvalInfo is ValueEvalInfo ?((ValueEvalInfo) TargetIsInvalidFieldEvalInfo).ValueInfo.InfoId : 0;

            // Turns true only when a ValueSet child matches the invalid-field value id.
            bool actionResult = false;

            // Evaluations are collected before the event exists, because the event is created only
            // after every child has been scanned.
            var evaluations = new List<Action<TraceEvent>>();
            StringBuilder resultBuilder = new StringBuilder();

            foreach (var child in children)
            {
                if (LogicInfoArgument.Field.EqualsName(child.Name))
                {
                    // The lambda captures this child, so the attribute uses the child's own result
                    // once the event exists.
                    evaluations.Add(e => e.AddAttribute("Invalid Field", child.Result));
                }
                else if (LogicInfoArgument.DenyCondition.EqualsName(child.Name))
                {
                    // A deny frame is matched to its constraint by the constraint's eval InfoId; a
                    // frame with no match is skipped entirely.
                    var constraint = DenyConstraints.FirstOrDefault(c => c.EvalInfo.InfoId == child.StateValueId);
                    if (constraint != null)
                    {
                        // A deny condition that came out true is a violation, so its message is
                        // appended; the compare is against the exact lowercase text.
                        if(child.Result == "true")
                            resultBuilder.AppendFormat(", {0}", constraint.Message);
                        evaluations.Add(e => e.AddEvaluation(constraint.Message, child, infoResolver));
                    }
                }
                else if (LogicInfoArgument.AllowCondition.EqualsName(child.Name))
                {
                    // Allow frames are matched the same way, but against the allow list.
                    var constraint = AllowConstraints.FirstOrDefault(c => c.EvalInfo.InfoId == child.StateValueId);
                    if (constraint != null)
                    {
                        // An allow condition that came out false is a violation; a true result
                        // adds only the evaluation, not the message.
                        if(child.Result == "false")
                            resultBuilder.AppendFormat(", {0}", constraint.Message);
                        evaluations.Add(e => e.AddEvaluation(constraint.Message, child, infoResolver));

                    }
                }
                else if (child.ActivityType == TraceActivityType.ValueSet && invalidFieldValueId == child.StateValueId)
                {
                    actionResult = true;
                }
            }

            if (actionResult)
            {
                // The event is titled after the field; a field named Amount gives Amount
                // Constraint.
                TraceEvent traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.Constraint, TargetFieldInfo.Name + " Constraint", null, false, Guid.Empty, legacyDecisionTableDefId);
                traceEvent.Context = infoResolver.ResolveAuthoringContext(TargetFieldInfo.LogicalParentContainer);
                if (resultBuilder.Length > 0)
                    traceEvent.Result = resultBuilder.ToString().Substring(2);

                // The deferred evaluations are applied in the order their children were scanned.
                foreach (var evaluation in evaluations)
                {
                    evaluation(traceEvent);
                }

                // At most one event is yielded; when the invalid state was never set, the sequence
                // is empty.
                yield return new TraceEventFrameSet(traceEvent);
            }
        }

        #endregion
    }
}
