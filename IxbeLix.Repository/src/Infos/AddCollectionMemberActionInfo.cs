/*
 * Loads an authored "add collection member" action and compiles it into an evaluation that appends
 * a member to a container collection. The loader validates the definition and copies into an
 * AddCollectionMemberActionInfo the target collection formula, the optional source container
 * formula, the copy mode and each name/expression pair. Build later reads those strings back and
 * produces an AddCollectionMemberEvalInfo, which it stores in Action. The member-assignments
 * collection is created in Initialize. It flags its parent whenever it changes and keeps a cached
 * read-only view that each change throws away.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    #region Partial Class |  AddCollectionMemberActionInfoMemberAssignmentsCollection  |

    /// <summary>
    /// Holds the field assignments for one action info and reports its changes back to that owner.
    /// </summary>
    internal class AddCollectionMemberActionInfoMemberAssignmentsCollection
        : InfoCollection<CollectionMemberAssignmentInfo, ICollectionMemberAssignmentInfo>
    {
        /// <summary>
        /// Lazily created by ReadOnly and set back to null on every change, so the view never
        /// outlives the contents it was built from.
        /// </summary>
        private ReadOnlyAddCollectionMemberActionInfoMemberAssignmentsCollection _readOnlyCopy;

        #region Properties

        public AddCollectionMemberActionInfo AddCollectionMemberActionInfo { get; private set; }

        public ReadOnlyAddCollectionMemberActionInfoMemberAssignmentsCollection ReadOnly
        {
            // Builds the wrapper from a ToReadOnlyList snapshot on first access and then hands
            // back that same instance until the next collection change.
            get { return _readOnlyCopy ?? (_readOnlyCopy = new ReadOnlyAddCollectionMemberActionInfoMemberAssignmentsCollection(ToReadOnlyList())); }
        }

        #endregion

        /// <summary>
        /// Reads parentInfo.Provider, so the parent must already have its provider when the
        /// collection is created; Initialize on the parent meets this.
        /// </summary>
        public AddCollectionMemberActionInfoMemberAssignmentsCollection(AddCollectionMemberActionInfo parentInfo) : base(parentInfo.Provider)
        {
            AddCollectionMemberActionInfo = parentInfo;
        }

        #region Overrides

        protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            // Set on every change, including a removal, and this class never sets it back to
            // false.
            AddCollectionMemberActionInfo.MemberAssignments_HasMembers = true;
            // Drops the cached view so that the next ReadOnly call reflects the change.
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

        #endregion
    }

    #endregion

    #region Partial Class  |  AddCollectionMemberActionInfo  |

    internal partial class AddCollectionMemberActionInfo
    {
        private AddCollectionMemberActionInfoMemberAssignmentsCollection _memberAssignments;

        #region Overrides

        protected override void Initialize()
        {
            base.Initialize();
            // Runs in Initialize, not in a constructor, so MemberAssignments stays null until the
            // provider has been set.
            _memberAssignments = new AddCollectionMemberActionInfoMemberAssignmentsCollection(this);
        }

        #endregion
    }

    #endregion

    internal partial class AddCollectionMemberActionInfo : ActionInfo, IAddCollectionMemberActionInfo
    {
        #region Properties

        IEvalInfo IAddCollectionMemberActionInfo.Action { get { return Action; } }
        /// <summary>
        /// Assigned only when Build runs to its end, so it stays at its previous value, null at
        /// first, whenever Build returns early.
        /// </summary>
        public EvalInfo Action { get; set; }

        public string TargetCollectionExpression { get; set; }

        public string SourceContainerExpression { get; set; }

        public CopyMode CopyContainerMode { get; set; }

        public AddCollectionMemberActionInfoMemberAssignmentsCollection MemberAssignments
        {
            get { return _memberAssignments; }
        }
        /// <summary>
        /// A flag raised by the collection's change handler, not a count; nothing shown here resets
        /// it.
        /// </summary>
        public bool MemberAssignments_HasMembers { get; set; }

        protected override string GetIconName()
        {
            return "AddCollectionMember";
        }

        #endregion

        internal class AddCollectionMemberActionDefLoader
        {
            #region Methods

            /// <summary>
            /// Stops before creating any info if the under-optimization check fails. After
            /// AddChildInfo, a later error returns with the info left attached but only partly
            /// filled.
            /// </summary>
            public static void LoadAddCollectionMemberActionDef(LogicDefLoadContext loadContext, AddCollectionMemberActionDef actionDef)
            {
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
                {
                    return;
                }

                AddCollectionMemberActionInfo actionInfo = loadContext.AddChildInfo<AddCollectionMemberActionInfo>(actionDef);

                if (actionDef.Collection != null)
                {
                    actionInfo.TargetCollectionExpression = actionDef.Collection.BuildFormattedRuleFormula();
                }

                // A source is used only when the field-name definition exists and its formula text
                // is non-empty; otherwise the action adds a new member and no copy is made.
                if (actionDef.FromEntityFieldName != null && !string.IsNullOrEmpty(actionDef.FromEntityFieldName.FormulaText))
                {
                    actionInfo.SourceContainerExpression = actionDef.FromEntityFieldName.BuildFormattedRuleFormula();

                    // An invalid copy mode records an error and returns before CopyContainerMode
                    // and any assignments are stored.
                    if (!actionDef.CopyMode.IsValid(CopyMode.ByReference))
                    {
                        loadContext.InfoLoadEngine.RecordAuthoringError(actionDef, "CopyMode", AuthoringErrorMessages.Factory.CopyModeInvalid(actionDef.CopyMode.ToString()));
                        return;
                    }

                    // Linking an existing entity by reference cannot be combined with member
                    // values. The null-conditional comparison is false when MemberValues is null,
                    // so a null list passes this check.
                    if (actionDef.CopyMode == CopyMode.ByReference && actionDef.MemberValues?.Count > 0)
                    {
                        loadContext.InfoLoadEngine.RecordAuthoringError(actionDef, "MemberAssignments", AuthoringErrorMessages.Factory.CannotAssignMemberValuesWhenLinkingExistingEntity());
                        return;
                    }
                }

                // Stored even when there is no source, because Build passes it along in every
                // branch.
                actionInfo.CopyContainerMode = actionDef.CopyMode;

                if (actionDef.MemberValues != null && actionDef.MemberValues.Count > 0)
                {
                    foreach (NameExpressionPairDef pairDef in actionDef.MemberValues)
                    {
                        // Each pair becomes one assignment, with the member name as the target and
                        // the formatted formula as the source.
                        CollectionMemberAssignmentInfo mInfo = actionInfo.MemberAssignments.AddNew();
                        mInfo.SourceExpression = pairDef.Expression.BuildFormattedRuleFormula();
                        mInfo.TargetExpression = pairDef.Name;
                    }
                }
            }

            #endregion
        }
    }
        #region Overrides
    internal partial class AddCollectionMemberActionInfo
    {
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            // Records that this action consumes the compiled Action evaluation; this is null if
            // Build has not completed.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Action);
        }

        #endregion

        #region Methods


        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            // Union drops duplicate items, so an Action entry equal to one from the base is listed
            // only once.
            return base.GetLogicDebugItems().Union(new[] {
                new LogicDebugItem("Action", Action)
            });
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);

            // The action is typed as Boolean and bound to the add-member function before any error
            // check, so these two values are set even if Build stops early.
            DataType = engine.DataTypes.Boolean;

            FunctionId = FunctionIds.AddCollectionMemberActionFunction;

            // The target collection and every source expression are resolved in this action's own
            // context.
            EvalSchemaContext funcEvalContext = EvalSchemaContext.NewFromSource(this);

            EvalInfo targetCollectionInfo = engine.BuildEvalInfoToCollectionWithErrorCheck(
                taskFrame, this, "TargetCollection", funcEvalContext, TargetCollectionExpression);

            // A target that is not a collection returns here without this method recording an
            // error of its own.
            if (!targetCollectionInfo.ResultDataType.IsCollection) return;

            CollectionInfo targetCollection = targetCollectionInfo.ResultDataType.ToCollectionInfo();

            if (!targetCollection.MemberDataType.IsContainer)
            {
                engine.RecordAuthoringError(this, "TargetCollection", AuthoringErrorMessages.Factory.CollectionIsNotAComplexOrEntityCollection());
                return;
            }

            // The member type drives the source check, the stack values and the resolution of
            // field names.
            DataTypeInfo targetMemberDataType = targetCollection.MemberDataType;

            EvalInfo newMemberSourceInfo = null;
            if (!string.IsNullOrEmpty(SourceContainerExpression))
            {
                newMemberSourceInfo = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "MemberSource",
                    funcEvalContext, SourceContainerExpression);
                if (newMemberSourceInfo.HasAuthoringError) return;
            }

            // The same ring name is passed to the add action and to every stack value built below,
            // so each of them refers to the member being added.
            string autoSeqRingName = "NewMember";

            AddCollectionMemberEvalInfo addCollectionMemberInfo;
            // With no source, an empty member is added and filled only by the assignments below.
            if (newMemberSourceInfo == null)
            {
                addCollectionMemberInfo = engine.BuildEvalToAddCollectionMemberAction(
                    new CheckedEvalToCollection(targetCollectionInfo), null, autoSeqRingName,
                    CopyContainerMode);
            }
            else if (CopyContainerMode == CopyMode.ByReference)
            {
                // By reference, the source value itself is passed as the new member, so its type
                // must be assignable to the member type.
                if (!targetMemberDataType.SupportsAssignmentFrom(newMemberSourceInfo.ResultDataType))
                {
                    engine.RecordAuthoringError(this, "MemberSource", AuthoringErrorMessages.Factory.TargetCollectionDoesNotSupportAddingMembersOfSourceType(TargetCollectionExpression, targetMemberDataType.Name));
                    return;
                }

                addCollectionMemberInfo = engine.BuildEvalToAddCollectionMemberAction(
                    new CheckedEvalToCollection(targetCollectionInfo), newMemberSourceInfo, autoSeqRingName,
                    CopyContainerMode);
            }
            else
            {
                // Copy branch: this adds an empty member and then appends an action that copies
                // the source container into it through a stack value. The add eval exists before
                // the source check below, but a failed check still returns before Action is set.
                addCollectionMemberInfo = engine.BuildEvalToAddCollectionMemberAction(
                    new CheckedEvalToCollection(targetCollectionInfo), null, autoSeqRingName,
                    CopyContainerMode);

                StackValueEvalInfo newMemberInfo = engine.BuildEvalToStackValue(autoSeqRingName,
                    targetMemberDataType);

                if (!newMemberSourceInfo.ResultDataType.IsContainer)
                {
                    engine.RecordAuthoringError(this, "MemberSource", AuthoringErrorMessages.Factory.NewMemberSourceMustBeComplexOrEntity());
                    return;
                }

                addCollectionMemberInfo.NewMemberActions.Add(engine.BuildEvalToCopyContainer(
                    taskFrame,
                    new CheckedEvalToContainer(newMemberSourceInfo),
                    new CheckedEvalToContainer(newMemberInfo),
                    CopyContainerMode,
                    new Stack<ContainerInfo>()));
            }

            // Every assignment's error and exception handling runs inside this child frame, and
            // the first failure ends Build.
            using (BuildTaskFrame assignmentsFrame = taskFrame.BeginFrame("MemberAssignments"))
            {
                foreach (CollectionMemberAssignmentInfo assignmentInfo in MemberAssignments)
                {
                    if (!targetMemberDataType.IsContainer)
                    {
                        engine.RecordAuthoringError(this, "MemberAssignments", AuthoringErrorMessages.Factory.TargetCollectionDoesNotSupportMemberValueAssignments(TargetCollectionExpression));
                        return;
                    }

                    // Field names are resolved against the member type, while each source
                    // expression uses the action's context from above.
                    EvalSchemaContext valueEvalContext = EvalSchemaContext.New(targetMemberDataType.ToContainerInfo());

                    EvalInfo sourceInfo = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "MemberSourceValue", funcEvalContext, assignmentInfo.SourceExpression);
                    if (sourceInfo.HasAuthoringError) return;

                    // Each assignment gets its own stack value for the new member, and the target
                    // field is resolved on that value.
                    StackValueEvalInfo fieldStackValue = engine.BuildEvalToStackValue(autoSeqRingName, targetMemberDataType);
                    EvalInfo targetPropertyInfo = engine.BuildEvalInfoToFieldWithErrorCheck(taskFrame, this, "TargetMemberProperty", valueEvalContext, assignmentInfo.TargetExpression);

                    ContextValueEvalInfo targetInfo = engine.BuildEvalToContextValueEvalInfo(fieldStackValue, targetPropertyInfo);

                    BuildErrorMessage buildError;
                    // Only targets that resolve to a value are checked for authored assignment; on
                    // failure the builder's own error message is recorded.
                    if (targetInfo.ResultContext.IsValueInfo && 
                        !targetInfo.ResultContext.ToValueInfo().SupportsAuthoredValueAssignment(this,out buildError))
                    {
                        engine.RecordAuthoringError(this, "Target", buildError);
                        return;
                    }
                    
                    // A target with an authoring error is skipped without returning, so the loop
                    // goes on to the next assignment.
                    if (!sourceInfo.HasAuthoringError && !targetInfo.HasAuthoringError)
                    {
                        try
                        {
                            addCollectionMemberInfo.NewMemberActions.Add(engine.BuildEvalForSetValue(targetInfo, sourceInfo,
                            true));
                        }
                        catch (System.Exception exception)
                        {
                            // An exception from building the set-value step is handed to the
                            // assignments frame and ends Build.
                            assignmentsFrame.ProcessException(exception);
                            return;
                        }
                    }
                }
            }

            if (addCollectionMemberInfo != null)
            {
                // Set after all member actions are added, just before the evaluation is published
                // in Action.
                addCollectionMemberInfo.EnsureAutoSeqRingIsComplete = true;
            }

            Action = addCollectionMemberInfo;
        }

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, System.Guid languageRuleDefId, System.Guid legacyDecisionTableDefId)
        {
            // Creates this action's trace event. The evaluation details then come from the Action
            // argument and are reported as a composed action.
            TraceEvent actionTraceEvent = infoResolver.CreateTraceEvent(
                parentEventId, frame, TraceActivityType.AddCollectionMemberAction, null, null, false,
                languageRuleDefId, legacyDecisionTableDefId);
            return EvalInfo.GenerateTraceEventAndEvaluationDetails(actionTraceEvent, frame,
                infoResolver, languageRuleDefId, false, true,
                new EvaluationDetailConfig(LogicInfoArgument.Action, EvaluationDetailType.ComposedAction));
        }

        #endregion
    }
}
