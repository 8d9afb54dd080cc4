/*
 * Builds the info for an action that runs a named decision, copying values into the decision and
 * copying its results back out. The nested loader turns an ExecuteDecisionActionDef into an info
 * holding the decision expression and named input and output field values. Build later resolves
 * the decision by name, finds its start rule set, and turns each field value that has an
 * expression into an eval in InputActions or OutputActions. Each of the four collection classes
 * caches a read-only snapshot, drops it on change and sets a matching _HasMembers flag on the
 * parent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos.Logic_Infos.Actions
{
    /// <summary>
    /// ReadOnly info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> inputs
    /// </summary>
    internal interface IExecuteDecisionActionInfoInputsCollection : IInfoCollection<IExecuteDecisionActionFieldValueInfo>
    {
    }

    /// <summary>
    /// Readonly info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> inputs
    /// </summary>
    internal class ReadOnlyExecuteDecisionActionInfoInputsCollection : ReadOnlyInfoCollection<IExecuteDecisionActionFieldValueInfo>, IExecuteDecisionActionInfoInputsCollection
    {
        internal ReadOnlyExecuteDecisionActionInfoInputsCollection(List<IExecuteDecisionActionFieldValueInfo> inner) : base(inner)
        {
        }
    }

    /// <summary>
    /// Info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> inputs
    /// </summary>
    internal class ExecuteDecisionActionInfoInputsCollection : InfoCollection<ExecuteDecisionActionFieldValueInfo, IExecuteDecisionActionFieldValueInfo>
    {
        /// <summary>
        /// Snapshot handed out by ReadOnly; null means it is rebuilt from the current contents on
        /// the next read.
        /// </summary>
        private ReadOnlyExecuteDecisionActionInfoInputsCollection _readOnlyCopy;

        public ExecuteDecisionActionInfoInputsCollection(ExecuteDecisionActionInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            ExecuteDecisionActionInfo = parentInfo;
        }

        public ExecuteDecisionActionInfo ExecuteDecisionActionInfo { get; private set; }

        /// <summary>
        /// Built once from ToReadOnlyList and reused until the collection changes, so repeated
        /// reads through the interface do not copy the list each time.
        /// </summary>
        public ReadOnlyExecuteDecisionActionInfoInputsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                    _readOnlyCopy = new ReadOnlyExecuteDecisionActionInfoInputsCollection(this.ToReadOnlyList());
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// This override sets Inputs_HasMembers to true for any change, removals included, so
        /// emptying the collection does not clear the flag.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            ExecuteDecisionActionInfo.Inputs_HasMembers = true;
            // Cleared before the base call, so any code reached through the base notification that
            // reads ReadOnly gets a copy rebuilt from the changed contents.
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }

    /// <summary>
    /// ReadOnly info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> outputs
    /// </summary>
    internal interface IExecuteDecisionActionInfoOutputsCollection : IInfoCollection<IExecuteDecisionActionFieldValueInfo>
    {
    }

    /// <summary>
    /// Readonly info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> outputs
    /// </summary>
    internal class ReadOnlyExecuteDecisionActionInfoOutputsCollection : ReadOnlyInfoCollection<IExecuteDecisionActionFieldValueInfo>, IExecuteDecisionActionInfoOutputsCollection
    {
        internal ReadOnlyExecuteDecisionActionInfoOutputsCollection(List<IExecuteDecisionActionFieldValueInfo> inner) : base(inner)
        {
        }
    }

    /// <summary>
    /// Info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> outputs
    /// </summary>
    internal class ExecuteDecisionActionInfoOutputsCollection : InfoCollection<ExecuteDecisionActionFieldValueInfo, IExecuteDecisionActionFieldValueInfo>
    {
        /// <summary>
        /// Same snapshot cache as the inputs collection, applied to decision outputs.
        /// </summary>
        private ReadOnlyExecuteDecisionActionInfoOutputsCollection _readOnlyCopy;

        public ExecuteDecisionActionInfoOutputsCollection(ExecuteDecisionActionInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            ExecuteDecisionActionInfo = parentInfo;
        }

        public ExecuteDecisionActionInfo ExecuteDecisionActionInfo { get; private set; }

        public ReadOnlyExecuteDecisionActionInfoOutputsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                    _readOnlyCopy = new ReadOnlyExecuteDecisionActionInfoOutputsCollection(this.ToReadOnlyList());
                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Any change, removals included, sets Outputs_HasMembers and drops the snapshot so
            // ReadOnly reflects the new contents.
            ExecuteDecisionActionInfo.Outputs_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }

    /// <summary>
    /// ReadOnly info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> input actions
    /// </summary>
    internal interface IExecuteDecisionActionInfoInputActionsCollection : IInfoCollection<IEvalInfo>
    {
    }

    /// <summary>
    /// Info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> input actions
    /// </summary>
    internal class ExecuteDecisionActionInfoInputActionsCollection : InfoCollection<EvalInfo, IEvalInfo>
    {
        /// <summary>
        /// Snapshot of the input evals that Build adds; it follows the same rebuild-on-change rule
        /// as the other collections.
        /// </summary>
        private ReadOnlyExecuteDecisionActionInfoInputActionsCollection _readOnlyCopy;

        public ExecuteDecisionActionInfoInputActionsCollection(ExecuteDecisionActionInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            ExecuteDecisionActionInfo = parentInfo;
        }

        public ExecuteDecisionActionInfo ExecuteDecisionActionInfo { get; private set; }

        public ReadOnlyExecuteDecisionActionInfoInputActionsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                    _readOnlyCopy = new ReadOnlyExecuteDecisionActionInfoInputActionsCollection(
                        this.ToReadOnlyList());
                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Each added or removed input action sets InputActions_HasMembers and invalidates the
            // snapshot.
            ExecuteDecisionActionInfo.InputActions_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }

    /// <summary>
    /// Readonly info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> input actions
    /// </summary>
    internal class ReadOnlyExecuteDecisionActionInfoInputActionsCollection : ReadOnlyInfoCollection<IEvalInfo>, IExecuteDecisionActionInfoInputActionsCollection
    {
        internal ReadOnlyExecuteDecisionActionInfoInputActionsCollection(List<IEvalInfo> inner) : base(inner)
        {
        }
    }

    /// <summary>
    /// ReadOnly info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> output actions
    /// </summary>
    internal interface IExecuteDecisionActionInfoOutputActionsCollection : IInfoCollection<IEvalInfo>
    {
    }

    /// <summary>
    /// Readonly info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> output actions
    /// </summary>
    internal class ReadOnlyExecuteDecisionActionInfoOutputActionsCollection : ReadOnlyInfoCollection<IEvalInfo>, IExecuteDecisionActionInfoOutputActionsCollection
    {
        internal ReadOnlyExecuteDecisionActionInfoOutputActionsCollection(List<IEvalInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Info collection for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/> output actions
    /// </summary>
    internal class ExecuteDecisionActionInfoOutputActionsCollection : InfoCollection<EvalInfo, IEvalInfo>
    {
        /// <summary>
        /// Snapshot of the output evals that Build adds, rebuilt after any change.
        /// </summary>
        private ReadOnlyExecuteDecisionActionInfoOutputActionsCollection _readOnlyCopy;

        public ExecuteDecisionActionInfoOutputActionsCollection(ExecuteDecisionActionInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            ExecuteDecisionActionInfo = parentInfo;
        }

        public ExecuteDecisionActionInfo ExecuteDecisionActionInfo { get; private set; }

        public ReadOnlyExecuteDecisionActionInfoOutputActionsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                    _readOnlyCopy =
                        new ReadOnlyExecuteDecisionActionInfoOutputActionsCollection(this.ToReadOnlyList());
                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Each added or removed output action sets OutputActions_HasMembers and invalidates
            // the snapshot.
            ExecuteDecisionActionInfo.OutputActions_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }

    /// <summary>
    /// Info class for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/>
    /// </summary>
    internal class ExecuteDecisionActionInfo : ActionInfo, IExecuteDecisionActionInfo
    {
        public static class TraceLiterals
        {
            public const string TargetDecision = "Target Decision";
            public const string Input = "Input";
        }

        /// <summary>
        /// Assigned to FunctionId at the start of every Build, before any validation, so an info
        /// whose decision fails to resolve still carries this id.
        /// </summary>
        public static readonly Guid InfoFunctionId = new Guid("3F8C1CC6-CA7A-477A-AEE0-D6FA87738D57");

        /// <summary>
        /// A single detail config that reports the target decision as an attribute under the Target
        /// Decision label.
        /// </summary>
        public static readonly EvaluationDetailConfig[] TraceEvaluationConfigs = new EvaluationDetailConfig[] {new EvaluationDetailConfig(LogicInfoArgument.TargetDecision, EvaluationDetailType.Attribute, TraceLiterals.TargetDecision)};

        /// <summary>
        /// Created in Initialize and each bound to this info as parent; all four are null until it
        /// runs.
        /// </summary>
        private ExecuteDecisionActionInfoInputsCollection _inputs;
        private ExecuteDecisionActionInfoOutputsCollection _outputs;
        private ExecuteDecisionActionInfoInputActionsCollection _inputActions;
        private ExecuteDecisionActionInfoOutputActionsCollection _outputActions;

        /// <summary>
        /// Initialize all info collections
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Each collection constructor reads this info's Provider and keeps this info, so their
            // change handlers can set the _HasMembers flags below.
            _inputs = new ExecuteDecisionActionInfoInputsCollection(this);
            _outputs = new ExecuteDecisionActionInfoOutputsCollection(this);
            _inputActions = new ExecuteDecisionActionInfoInputActionsCollection(this);
            _outputActions = new ExecuteDecisionActionInfoOutputActionsCollection(this);
        }

        /// <summary>
        /// Append info usages for check in/out analysis
        /// </summary>
        /// <param name="infoUsageTable">The info usage table to append usages into</param>
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);

            // Records the decision container as executed and every built input and output action
            // as consumed; before Build has run, both action collections are empty.
            infoUsageTable.AddUsage(this, InfoUsageType.Executes, DecisionContainerInfo);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, InputActions.Cast<IInfo>());
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, OutputActions.Cast<IInfo>());
        }

        /// <summary>
        /// Gets the decision rule set info by the expression stored in Decision property.
        /// </summary>
        IContainerInfo IExecuteDecisionActionInfo.DecisionContainerInfo
        {
            get { return DecisionContainerInfo; }
        }

        /// <summary>
        /// Gets the start rule set to be used for the decision evaluation.
        /// </summary>
        IRuleSetInfo IExecuteDecisionActionInfo.DecisionStartRuleSetInfo
        {
            get { return DecisionStartRuleSetInfo; }
        }

        /// <summary>
        /// Gets the input actions that will be used to set the decision container inputs
        /// </summary>
        IExecuteDecisionActionInfoInputActionsCollection IExecuteDecisionActionInfo.InputActions
        {
            // Exposes the cached read-only snapshot rather than the mutable collection, so
            // interface callers cannot add actions.
            get { return InputActions.ReadOnly; }
        }
        
        /// <summary>
        /// Gets the output actions that will be used to extract the decision functions
        /// </summary>
        IExecuteDecisionActionInfoOutputActionsCollection IExecuteDecisionActionInfo.OutputActions
        {
            get { return OutputActions.ReadOnly; }
        }

        /// <summary>
        /// Formatted formula text naming the decision, set by the loader; Build looks the decision
        /// up by this name.
        /// </summary>
        public string DecisionExpression { get; set; }

        public ContainerInfo DecisionContainerInfo { get; set; }

        public RuleSetInfo DecisionStartRuleSetInfo { get; set; }

        /// <summary>
        /// Stack key under which the decision container value is read; Build sets it to
        /// DecisionContext before building the stack eval.
        /// </summary>
        public string DecisionContextValueStackKey { get; set; }

        public ExecuteDecisionActionInfoInputsCollection Inputs
        {
            get { return _inputs; }
        }

        /// <summary>
        /// Set to true by the inputs collection whenever that collection changes.
        /// </summary>
        public bool Inputs_HasMembers { get; set; }

        public ExecuteDecisionActionInfoOutputsCollection Outputs
        {
            get { return _outputs; }
        }

        public bool Outputs_HasMembers { get; set; }

        public ExecuteDecisionActionInfoInputActionsCollection InputActions
        {
            get { return _inputActions; }
        }

        public bool InputActions_HasMembers { get; set; }

        public ExecuteDecisionActionInfoOutputActionsCollection OutputActions
        {
            get { return _outputActions; }
        }

        public bool OutputActions_HasMembers { get; set; }

        /// <summary>
        /// Build the info from source
        /// </summary>
        /// <param name="engine">The engine used to build the info</param>
        /// <param name="taskFrame">The current build task frame</param>
        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);
            FunctionId = InfoFunctionId;
            DecisionContextValueStackKey = "DecisionContext";

            // A blank expression records an authoring error on the Decision property and stops the
            // build before any decision lookup or field value is processed.
            if (string.IsNullOrWhiteSpace(DecisionExpression))
            {
                engine.RecordAuthoringError(this, "Decision", new BuildException(AuthoringErrorMessages.Factory.PropertyIsBlank("Decision")));
                return;
            }

            // Resolves the decision by name; a null result goes to the else branch, which reports
            // DecisionNotFound.
            DecisionContainerInfo = engine.RuleAppInfo.GetDecisionByName(DecisionExpression);
            if (DecisionContainerInfo != null)
            {
                // Builds an eval that resolves the explicit rule set DecisionStart within the
                // decision's schema. A null result or an AuthoringErrorEvalInfo is also reported
                // as DecisionNotFound, so to the author a decision without a usable DecisionStart
                // looks like a missing decision.
                var decisionRuleSet = engine.BuildEvalInfoToExplicitRulesetWithErrorCheck(taskFrame, this, "Decision", EvalSchemaContext.New(DecisionContainerInfo), "DecisionStart");
                if ((decisionRuleSet == null) || (decisionRuleSet is AuthoringErrorEvalInfo))
                {
                    engine.RecordAuthoringError(this, "Decision", new BuildException(AuthoringErrorMessages.Factory.DecisionNotFound(DecisionExpression)));
                    return;
                }

                // The start rule set is taken from the result context of that eval.
                DecisionStartRuleSetInfo = decisionRuleSet.ResultContext.ToRuleSetInfo();
            }
            else
            {
                engine.RecordAuthoringError(this, "Decision", new BuildException(AuthoringErrorMessages.Factory.DecisionNotFound(DecisionExpression)));
                return;
            }

            // Field value expressions are evaluated against this action's own source, while
            // decision field names are evaluated against the decision container.
            var parentSchemaContext = EvalSchemaContext.NewFromSource(this);
            var decisionSchemaContext = EvalSchemaContext.New(DecisionContainerInfo);
            // The decision container is read from the stack under DecisionContextValueStackKey;
            // the checked wrapper's InnerEvalInfo is the eval every decision field access below is
            // built relative to.
            var decisionStackValueEvalInfo = engine.BuildEvalToStackValue(DecisionContextValueStackKey, DecisionContainerInfo);
            var decisionStackEvalInfo = new CheckedEvalToContainer(decisionStackValueEvalInfo);

            // Get input actions
            BuildInputOutputFieldValues(engine, taskFrame, DecisionContainerInfo, decisionSchemaContext, decisionStackEvalInfo.InnerEvalInfo, parentSchemaContext, "Inputs", true, Inputs);

            // Get output actions
            BuildInputOutputFieldValues(engine, taskFrame, DecisionContainerInfo, decisionSchemaContext, decisionStackEvalInfo.InnerEvalInfo, parentSchemaContext, "Outputs", false, Outputs);
        }

        /// <summary>
        /// For each field value, finds the decision field with the same name and adds one eval, to
        /// InputActions when isInput is true and to OutputActions otherwise. Names are matched with
        /// an exact, case-sensitive comparison. Inputs copy from the action's expression into the
        /// decision field. Outputs copy from the decision field into the action's expression, which
        /// must therefore be assignable. Field values whose ValueExpression is blank or whitespace
        /// are skipped without error.
        /// </summary>
        private void BuildInputOutputFieldValues(BuildEngine engine, BuildTaskFrame taskFrame, ContainerInfo decisionContainerInfo, EvalSchemaContext decisionSchemaContext, EvalInfo decisionContainerEvalInfo, EvalSchemaContext actionSchemaContext, string aspect, bool isInput, InfoCollection<ExecuteDecisionActionFieldValueInfo, IExecuteDecisionActionFieldValueInfo> fieldValues)
        {
            foreach (var fieldValue in fieldValues)
            {
                var decisionField = decisionContainerInfo.Values.FirstOrDefault(field => field.Name.Equals(fieldValue.Name));
                // An unknown field name records one error and returns, so later field values in
                // the same collection are not built; the outputs call in Build still runs after an
                // input error.
                if (decisionField == null)
                {
                    engine.RecordAuthoringError(this, aspect, new BuildException(AuthoringErrorMessages.Factory.DecisionFieldNotFound(fieldValue.Name)));
                    return;
                }

                if (!string.IsNullOrWhiteSpace(fieldValue.ValueExpression))
                {
                    // Collection fields are copied by reference rather than assigned, and a fresh
                    // selection stack is made for each field.
                    if (decisionField.IsCollection)
                    {
                        var selectionPath = new Stack<ContainerInfo>();
                        if (isInput)
                        {
                            var checkedEvalToSource = new CheckedEvalToComplexOrEntityCollection(engine.BuildEvalInfo(taskFrame, actionSchemaContext, fieldValue.ValueExpression));

                            var decisionEvalInfo = engine.BuildEvalInfo(taskFrame, decisionSchemaContext, decisionField.Name);
                            var checkedEvalToTarget = new CheckedEvalToComplexOrEntityCollection(engine.BuildEvalToContextValueEvalInfo(decisionContainerEvalInfo, decisionEvalInfo));

                            // Source and target member types are compared by InfoId. A mismatch
                            // throws a BuildException, which propagates out of Build instead of
                            // being recorded as an authoring error.
                            if (checkedEvalToTarget.MemberDataType.InfoId != checkedEvalToSource.MemberDataType.InfoId)
                            {
                                throw new BuildException(AuthoringErrorMessages.Factory.TargetCollectionDoesNotSupportAddingMembersOfSourceType(decisionField.Name, checkedEvalToSource.MemberDataType.FullName));
                            }

                            // For an input, the action's collection is the source and the decision
                            // field, reached through the decision container eval, is the target.
                            InputActions.Add(engine.BuildEvalToCopyCollection(taskFrame, actionSchemaContext, checkedEvalToSource, checkedEvalToTarget, CopyMode.ByReference, true, null, selectionPath));
                        }
                        else
                        {
                            // For an output the roles swap: the decision field is the source, the
                            // action's expression is the target, and the error message names that
                            // expression.
                            var decisionEvalInfo = engine.BuildEvalInfo(taskFrame, decisionSchemaContext, decisionField.Name);
                            var checkedEvalToSource = new CheckedEvalToComplexOrEntityCollection(engine.BuildEvalToContextValueEvalInfo(decisionContainerEvalInfo, decisionEvalInfo));

                            var checkedEvalToTarget = new CheckedEvalToComplexOrEntityCollection(engine.BuildEvalInfo(taskFrame, actionSchemaContext, fieldValue.ValueExpression));
                            if (checkedEvalToTarget.MemberDataType.InfoId != checkedEvalToSource.MemberDataType.InfoId)
                            {
                                throw new BuildException(AuthoringErrorMessages.Factory.TargetCollectionDoesNotSupportAddingMembersOfSourceType(fieldValue.ValueExpression, checkedEvalToSource.MemberDataType.FullName));
                            }

                            OutputActions.Add(engine.BuildEvalToCopyCollection(taskFrame, actionSchemaContext, checkedEvalToSource, checkedEvalToTarget, CopyMode.ByReference, true, null, selectionPath));
                        }
                    }
                    else
                    {
                        if (isInput)
                        {
                            // Example: an input named Amount with expression Order.Total produces
                            // a set-value eval that writes Order.Total, evaluated in the action's
                            // schema, into the decision's Amount field.
                            var expressionEvalInfo = engine.BuildEvalInfo(taskFrame, actionSchemaContext, fieldValue.ValueExpression);

                            // Only the decision field, the target, is checked for assignability,
                            // and errors are reported under the Target aspect.
                            var decisionEvalInfo = engine.BuildEvalInfoForAssignableValueWithErrorCheck(taskFrame, this, "Target", decisionSchemaContext, decisionField.Name);
                            var decisionStackEvalInfo = engine.BuildEvalToContextValueEvalInfo(decisionContainerEvalInfo, decisionEvalInfo);

                            InputActions.Add(engine.BuildEvalForSetValue(decisionStackEvalInfo, expressionEvalInfo, true));
                        }
                        else
                        {
                            var decisionEvalInfo = engine.BuildEvalInfo(taskFrame, decisionSchemaContext, decisionField.Name);
                            var decisionStackEvalInfo = engine.BuildEvalToContextValueEvalInfo(decisionContainerEvalInfo, decisionEvalInfo);

                            // Here the action's expression is the target checked for
                            // assignability. Example: an output field Result with expression
                            // Order.Status copies the decision's Result into Order.Status.
                            var expressionEvalInfo = engine.BuildEvalInfoForAssignableValueWithErrorCheck(taskFrame, this, "Target", actionSchemaContext, fieldValue.ValueExpression);
                            OutputActions.Add(engine.BuildEvalForSetValue(expressionEvalInfo, decisionStackEvalInfo, true));
                        }
                    }
                }
            }
        }

        protected override string GetIconName()
        {
            return "ExecuteDecision";
        }

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(
            int parentEventId,
            ITraceFrame frame,
            IInfoResolver infoResolver,
            Guid languageRuleDefId,
            Guid legacyDecisionTableDefId)
        {
            // Creates the trace event for this action, then adds details for the target decision
            // attribute and for the composed actions labelled Input.
            var traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ExecuteDecisionAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId);

            var evaluationDetailConfigs = new List<EvaluationDetailConfig>();
            evaluationDetailConfigs.Add(new EvaluationDetailConfig(LogicInfoArgument.TargetDecision, EvaluationDetailType.Attribute, TraceLiterals.TargetDecision));
            evaluationDetailConfigs.Add(new EvaluationDetailConfig(LogicInfoArgument.Action, EvaluationDetailType.ComposedAction, TraceLiterals.Input));

            return EvalInfo.GenerateTraceEventAndEvaluationDetails(
                traceEvent,
                frame,
                infoResolver,
                languageRuleDefId,
                true,
                true,
                evaluationDetailConfigs.ToArray());
        }

        /// <summary>
        /// Turns a definition into an info. When either check fails it returns before AddChildInfo,
        /// so no info is created for that definition.
        /// </summary>
        internal static class ExecuteDecisionActionDefLoader
        {
            public static void LoadExecuteDecisionActionDef(LogicDefLoadContext loadContext, ExecuteDecisionActionDef execDecisionDef)
            {
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, execDecisionDef))
                    return;

                // The decision reference becomes formatted formula text, which Build later
                // resolves by name.
                string decisionExpression = execDecisionDef.Decision.BuildFormattedRuleFormula();

                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_NonIsNullOrEmptyProperty(execDecisionDef, "Decision", decisionExpression))
                    return;

                var execDecisionInfo = loadContext.AddChildInfo<ExecuteDecisionActionInfo>(execDecisionDef);

                execDecisionInfo.DecisionExpression = decisionExpression;

                foreach (var sourceInput in execDecisionDef.Inputs)
                {
                    // Each source input becomes a field value holding its name and formatted value
                    // formula; Build matches that name against the decision's fields.
                    var targetInput = execDecisionInfo.Inputs.AddNew();
                    targetInput.Name = sourceInput.Name;
                    targetInput.ValueExpression = sourceInput.Value.BuildFormattedRuleFormula();
                }

                foreach (var sourceOutput in execDecisionDef.Outputs)
                {
                    // Outputs are copied the same way; their value formulas must name assignable
                    // targets, which Build checks.
                    var targetOutput = execDecisionInfo.Outputs.AddNew();
                    targetOutput.Name = sourceOutput.Name;
                    targetOutput.ValueExpression = sourceOutput.Value.BuildFormattedRuleFormula();
                }
            }
        }
    }

    /// <summary>
    /// Pairs a decision field name with an expression; created by the loader and consumed by
    /// BuildInputOutputFieldValues.
    /// </summary>
    internal class ExecuteDecisionActionFieldValueInfo : Info, IExecuteDecisionActionFieldValueInfo
    {
        protected virtual void Initialize()
        { }

        /// <summary>
        /// Gets or sets the id of the parent Logic Info this Action
        /// Field Value references.
        /// </summary>
        [ReadOnly(true)]
        public int InfoId { get; set; }

        /// <summary>
        /// Gets or sets the name of the field
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Formatted formula from the definition's value; when it is blank or whitespace, Build
        /// skips this field and adds no action.
        /// </summary>
        public string ValueExpression { get; set; }

        /// <summary>
        /// Appends all info usages used while doing info usage analysis.
        /// </summary>
        /// <param name="infoUsageTable">The table of name usages to append information to.</param>
        public void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
        }
    }
}
