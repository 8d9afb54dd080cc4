/*
 * Describes one field of a container: its data type, default, calculation, value list, context
 * container, XML mapping, constraints, and the flags that govern assignment, access, dirty marking
 * and tracing. Initialize creates the member-added and constraint collections after the base
 * setup. Build then handles, in order, the base info, the calculation, a generated value-list
 * field, the context container, a buildable data type and the constraints. Name resolution
 * descends only into container-typed fields and their context container. Tracing sends calculated
 * fields down a pre-empting path, while collections and plain fields each get one event.
 */
using System.Collections.Generic;
using System.Linq;

using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;

using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;


namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Built-type from XML: FieldInfo
    /// Annotation: DescribesMemberRepresentation
    /// </summary>
    internal
    partial
    class FieldInfo
        : ValueInfo
        , IFieldInfo
        , ITraceEventInfo
    {
        #region Custom auto implementation

        #region Initialization (on load or deserialize)

        /// <summary>
        /// The base runs first, then the two collections are created; OnCollectionMemberAdded and
        /// FieldConstraints return null until this has run.
        /// </summary>
        protected override
        void Initialize()
        {
            base.Initialize();
            _onCollectionMemberAdded = new FieldInfoOnCollectionMemberAddedCollection(this);
            _fieldConstraints = new FieldInfoFieldConstraintsCollection(this);
        }

        #endregion

        #region AppendInfoUsages

        /// <summary>
        /// Generates the usage information that is output when running with -r dependency reporting.
        /// </summary>
        /// <param name="infoUsageTable"></param>
        public override
        void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            // After the base usages, records: consumption of the calculation, the value-list field
            // and the associated value list; binding to the parent container's XML end point;
            // execution of each auto-firing rule set; and consumption of each member-added entry.
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage
            (
                this
                , InfoUsageType.Consumes
                , CalculationEvalInfo
            );
            infoUsageTable.AddUsage
            (
                this
                , InfoUsageType.Consumes
                , ValueListFieldInfo
            );
            infoUsageTable.AddUsage
            (
                this
                , InfoUsageType.Consumes
                , AssociatedValueList
            );
            // SchemaEndPointXmlInfo is read through ParentContainer, so this step needs the field
            // to have a parent container.
            infoUsageTable.AddUsage
            (
                this
                , InfoUsageType.BoundTo
                , SchemaEndPointXmlInfo
            );
            // The rule sets come from the context container with Explicit ones left out; without a
            // context container, an empty sequence is added.
            infoUsageTable.AddUsage
            (
                this
                , InfoUsageType.Executes
                , AutoFireRuleSets.Cast<IInfo>()
            );
            infoUsageTable.AddUsage
            (
                this
                , InfoUsageType.Consumes
                , OnCollectionMemberAdded.Cast<IInfo>()
            );
        }

        #endregion

        //
        // **************
        // **************
        //
        // Explicit interface implementations
        //
        // **************
        // **************
        #region Explicit interface implementations

        /// <automatic />
        IEvalInfo
        IFieldInfo.DefaultValueEvalInfo
        {
            get
            {
                return DefaultValueEvalInfo;
            }
        }

        /// <automatic />
        IFieldInfo
        IFieldInfo.IsInvalidFieldInfo
        {
            get
            {
                return IsInvalidFieldInfo;
            }
        }

        /// <automatic />
        IEvalInfo
        IFieldInfo.CalculationEvalInfo
        {
            get
            {
                return CalculationEvalInfo;
            }
        }

        /// <automatic />
        IFieldInfo
        IFieldInfo.ValueListFieldInfo
        {
            get
            {
                return ValueListFieldInfo;
            }
        }

        /// <automatic />
        IContextContainerInfo
        IFieldInfo.ContextContainerInfo
        {
            get
            {
                return this.ContextContainerInfo;
            }
        }

        /// <automatic />
        IFieldInfoOnCollectionMemberAddedCollection
        IFieldInfo.OnCollectionMemberAdded
        {
            get
            {
                // Callers through the interface get the collection's ReadOnly view rather than the
                // mutable collection.
                return OnCollectionMemberAdded.ReadOnly;
            }
        }

        #endregion
        #endregion

        #region Generated properties

        #region Business Properties

        #region CalculationSourceExpression

        /// <automatic />
        public
        string
        CalculationSourceExpression
        {
            // Text that BuildAsCalculatedField compiles when CalculationEvalInfo is still null;
            // BuildFieldValueListField also sets it on the fields it generates.
            get;
            set;
        }

        #endregion

        #region HasDefaultValue

        /// <automatic />
        public
        bool
        HasDefaultValue
        {
            get;
            set;
        }

        #endregion

        #region DefaultValueContainerLiteral

        /// <automatic />
        public
        string
        DefaultValueContainerLiteral
        {
            get;
            set;
        }

        #endregion

        #region DefaultValueEvalInfo

        /// <automatic />
        public
        EvalInfo
        DefaultValueEvalInfo
        {
            get;
            set;
        }

        #endregion

        #region SystemFieldType

        /// <automatic />
        public
        SystemFieldType
        SystemFieldType
        {
            // Read together with IsSystemField: ParentContainerField keeps read access,
            // ClassificationField keeps tracing, and AssociatedValueListField forces the field
            // into the execution log.
            get;
            set;
        }

        #endregion

        #region IsInvalidFieldInfo

        /// <automatic />
        public
        FieldInfo
        IsInvalidFieldInfo
        {
            get;
            set;
        }

        #endregion

        #region HasAuthoredReadOnlyFlag

        /// <automatic />
        public
        bool
        HasAuthoredReadOnlyFlag
        {
            // Either this flag or StateValueIsReadOnly makes SupportsAuthoredValueAssignment
            // refuse with the read-only message.
            get;
            set;
        }

        #endregion

        #region DisplayDuringTesting

        /// <automatic />
        public
        bool
        DisplayDuringTesting
        {
            get;
            set;
        }

        #endregion

        #region HasIsInvalidFieldInfo

        /// <automatic />
        public
        bool
        HasIsInvalidFieldInfo
        {
            get;
            set;
        }

        #endregion

        #region IsImplicitNameResolutionContext

        /// <automatic />
        public
        bool
        IsImplicitNameResolutionContext
        {
            get;
            set;
        }

        #endregion

        #region ImplicitNameResolutionPriority

        /// <automatic />
        public
        int
        ImplicitNameResolutionPriority
        {
            get;
            set;
        }

        #endregion

        #region CalculationEvalInfo

        /// <automatic />
        public
        EvalInfo
        CalculationEvalInfo
        {
            // BuildAsCalculatedField leaves an existing value untouched; otherwise it fills this
            // from CalculationSourceExpression, or with an eval that raises an authoring error.
            get;
            set;
        }

        #endregion

        #region OnlyCalculateJustInTime

        /// <automatic />
        public
        bool
        OnlyCalculateJustInTime
        {
            // Only matters for calculated fields, where it selects MarkDependentsOnly instead of
            // MarkDependentsAndAgenda.
            get;
            set;
        }

        #endregion

        #region AssociatedValueList

        /// <automatic />
        public
        FieldValueListInfo
        AssociatedValueList
        {
            // When this is not null, HasAssociatedValueList is true, and Build may generate a
            // value-list field if this list requires state to resolve.
            get;
            set;
        }

        #endregion

        #region ValueListFieldInfo

        /// <automatic />
        public
        FieldInfo
        ValueListFieldInfo
        {
            // Set by BuildFieldValueListField to the generated system field whose name ends in
            // "__valueList".
            get;
            set;
        }

        #endregion

        #region StateValueIsReadOnly

        /// <automatic />
        public
        bool
        StateValueIsReadOnly
        {
            // Blocks authored assignment in the same way as HasAuthoredReadOnlyFlag.
            get;
            set;
        }

        #endregion

        #region StateValueIsWriteOnly

        /// <automatic />
        public
        bool
        StateValueIsWriteOnly
        {
            get;
            set;
        }

        #endregion

        #region ContextContainerInfo

        /// <automatic />
        public
        ContextContainerInfo
        ContextContainerInfo
        {
            // When set, Build builds it, GetResolvableNames searches it, and AutoFireRuleSets
            // draws rule sets from its ChildLogic.
            get;
            set;
        }

        #endregion

        #region OnCollectionMemberAdded

        private
        FieldInfoOnCollectionMemberAddedCollection
        _onCollectionMemberAdded;   // Note: set during Initialize()

        /// <automatic />
        public
        FieldInfoOnCollectionMemberAddedCollection
        OnCollectionMemberAdded
        {
            get
            {
                return _onCollectionMemberAdded;
            }
        }

        #endregion

        #region OnCollectionMemberAdded_HasMembers

        /// <automatic />
        public
        bool
        OnCollectionMemberAdded_HasMembers
        {
            get;
            set;
        }

        #endregion

        #region AutoCascadeParentContext

        /// <automatic />
        public
        bool
        AutoCascadeParentContext
        {
            get;
            set;
        }

        #endregion

        #region XmlName

        /// <automatic />
        public
        string
        XmlName
        {
            // A null XmlName makes XmlIsSimpleContentValue true.
            get;
            set;
        }

        #endregion

        #region XmlNamespace

        /// <automatic />
        public
        string
        XmlNamespace
        {
            get;
            set;
        }

        #endregion

        #region XmlIsAttribute

        /// <automatic />
        public
        bool
        XmlIsAttribute
        {
            get;
            set;
        }

        #endregion

        #region XmlIndentCollectionMembers

        /// <automatic />
        public
        bool
        XmlIndentCollectionMembers
        {
            get;
            set;
        }

        #endregion

        #region FieldConstraints

        private
        FieldInfoFieldConstraintsCollection
        _fieldConstraints;   // Note: set during Initialize()

        /// <automatic />
        public
        FieldInfoFieldConstraintsCollection
        FieldConstraints
        {
            get
            {
                return _fieldConstraints;
            }
        }

        #endregion

        #region FieldConstraints_HasMembers

        /// <automatic />
        public
        bool
        FieldConstraints_HasMembers
        {
            // Build compiles constraints only when this is true, so constraints present in
            // FieldConstraints are skipped while the flag is false.
            get;
            set;
        }

        #endregion

        #region ConsumptionScore

        /// <automatic />
        public
        int
        ConsumptionScore
        {
            get;
            set;
        }

        #endregion

        #region IsSystemField

        /// <automatic />
        public
        bool
        IsSystemField
        {
            // Blocks authored assignment. It also blocks authored access unless SystemFieldType is
            // ParentContainerField, and suppresses tracing unless SystemFieldType is
            // ClassificationField.
            get;
            set;
        }

        #endregion

        #region DisplayName

        /// <automatic />
        public
        string
        DisplayName
        {
            get;
            set;
        }

        #endregion

        #region IsDecisionInput

        /// <automatic />
        public
        bool
        IsDecisionInput
        {
            get;
            set;
        }

        #endregion

        #region IsDecisionOutput

        /// <automatic />
        public
        bool
        IsDecisionOutput
        {
            get;
            set;
        }

        #endregion

        #region Derived Properties

        /// <summary>
        /// Tells whether or not execution tracing should allow showing detailed trace events for this Logic,
        /// including the SubEvents that a Logic typically performs as an aspect of its main operation.
        /// </summary>
        /// <returns></returns>
        protected override
            bool SupportsTraceEvaluationDetail()
        {
            // Detailed trace evaluation is offered only for calculated fields.
            return IsCalculatedField;
        }

        /// <summary>
        /// Gets the name of the icon to display for this Info.
        /// </summary>
        /// <returns>The icon's name.</returns>
        protected override
            string GetIconName()
        {
            // Picks the icon by testing, in order, calculated, collection, entity and plain, and
            // adds "Temp" when the field is marked temporary. A temporary entity collection gives
            // "EntityCollectionTemp", while a calculated collection gives "Calculation" because
            // the calculated test comes first.
            if (IsCalculatedField)
            {
                if (!IsMarkedAsTempField)
                {
                    return "Calculation";
                }
                return "CalculationTemp";
            }
            if (IsCollection)
            {
                if (DataType.IsEntityCollection)
                {
                    if (!IsMarkedAsTempField)
                    {
                        return "EntityCollection";
                    }
                    return "EntityCollectionTemp";
                }
                else
                {
                    if (!IsMarkedAsTempField)
                    {
                        return "Collection";
                    }
                    return "CollectionTemp";
                }
            }
            if (DataType.IsEntity)
            {
                if (!IsMarkedAsTempField)
                {
                    return "EntityField";
                }
                return "EntityFieldTemp";
            }
            if (!IsMarkedAsTempField)
            {
                return "Field";
            }
            return "FieldTemp";
        }

        /// <summary>
        /// Allows controlling visibility in the execution tracing log view.
        /// </summary>
        /// <returns>
        /// </returns>
        public override
            bool ShowInExecutionLog
        {
            get
            {
                // Generated value-list fields are shown even when the base rule would hide them.
                return base.ShowInExecutionLog || SystemFieldType == SystemFieldType.AssociatedValueListField;
            }
        }

        /// <summary>
        /// Allows showing the element in the detailed statistics panel.
        /// </summary>
        /// <returns>
        /// </returns>
        public override
            bool ShowAsElementInDetailStats
        {
            get
            {
                // Only calculated fields that are also shown in the execution log appear in the
                // detail stats.
                return IsCalculatedField && ShowInExecutionLog;
            }
        }

        /// <summary>
        /// Tells if a context can write a value to this field (using an action such as Assign word or
        /// $FieldName = $SourceValue).
        /// </summary>
        /// <param name="fromCallingContext">
        /// The context into which the Assign is being authored (target context).
        /// </param>
        /// <param name="reasonForNotSupporting">
        /// If not supported, gets a message to explain why.
        /// </param>
        /// <returns>
        /// </returns>
        public override
            bool SupportsAuthoredValueAssignment(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
        {
            // Checks run in order: the data type's own rule, calculated, read-only (authored or
            // state), then system. The first failure sets the reason and returns false, so a field
            // that is both calculated and read-only reports only the calculation message.
            if (!this.DataType.DataTypeSupportsAuthoredValueAssignment(out reasonForNotSupporting))
            {
                return false;
            }
            if (IsCalculatedField)
            {
                reasonForNotSupporting = AuthoringErrorMessages.Factory.AuthorAssignmentOfCalculatedFieldsIsNotSupported(Name, fromCallingContext.Name);
                return false;
            }
            if (HasAuthoredReadOnlyFlag || StateValueIsReadOnly)
            {
                reasonForNotSupporting = AuthoringErrorMessages.Factory.AuthorAssignmentOfReadOnlyFieldsIsNotSupported(Name, fromCallingContext.Name);
                return false;
            }
            if (IsSystemField)
            {
                reasonForNotSupporting = AuthoringErrorMessages.Factory.AuthorAssignmentOfSystemFieldsIsNotSupported();
                return false;
            }
            reasonForNotSupporting = null;
            return true;
        }

        /// <summary>
        /// Tells if a context can read the value of this field (using an action such as Lookup or any logical
        /// expression).
        /// </summary>
        /// <param name="fromCallingContext">
        /// The context from which we are trying to access the value (the source context).
        /// </param>
        /// <param name="reasonForNotSupporting">
        /// If not supported, gets a message to explain why.
        /// </param>
        /// <returns>
        /// </returns>
        public override
            bool SupportsAuthoredValueAccess(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
        {
            // Only system fields can be refused here, and among them the parent container field
            // stays readable; every non-system field gets true with a null reason.
            if (IsSystemField)
            {
                if (SystemFieldType == SystemFieldType.ParentContainerField)
                {
                    reasonForNotSupporting = null;
                    return true;
                }
                reasonForNotSupporting = AuthoringErrorMessages.Factory.AuthorAccessToSystemFieldIsNotSupported();
                return false;
            }
            reasonForNotSupporting = null;
            return true;
        }

        /// <automatic />
        public
        bool
        HasAssociatedValueList
        {
            get
            {
                // True whenever AssociatedValueList is set, whether or not a value-list field has
                // been generated.
                return AssociatedValueList != null;
            }
        }

        /// <automatic />
        public
        bool
        IsComplexField
        {
            get
            {
                // Covers complex-field containers only; complex collections are reported by
                // IsComplexCollection, and IsComplex combines the two.
                return this.DataType.ValueClass == ValueClass.ComplexFieldContainer;
            }
        }

        /// <automatic />
        public
        bool
        IsComplexCollection
        {
            get
            {
                return DataType.IsComplexCollection;
            }
        }

        /// <automatic />
        public
        bool
        IsEntityField
        {
            get
            {
                return this.DataType.IsEntity;
            }
        }

        /// <automatic />
        public
        bool
        IsEntityCollection
        {
            get
            {
                return DataType.IsEntityCollection;
            }
        }

        /// <automatic />
        public
        bool
        IsPrimitive
        {
            get
            {
                return DataType.IsPrimitive;
            }
        }

        #endregion

        #region (ToString())

        /// <automatic />
        public override
        string
        ToString()
        {
            // Gives the name followed by the data type's text in parentheses.
            return string.Format("{0} ({1})", this.Name, this.DataType);
        }

        #endregion

        #region GetResolvableNames

        /// <summary>
        /// Yields nothing when checkList.FailedToAdd reports this InfoId, or when the data type is
        /// null or not a container. Otherwise it yields the names found in the data type's
        /// container, then those found in the context container. The same checkList is shared by
        /// both searches.
        /// </summary>
        public override
        IEnumerable<ResolvableNamePath>
        GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            if (checkList.FailedToAdd(this.InfoId))
            {
                yield break;
            }

            if (this.DataType != null && this.DataType.IsContainer)
            {
                var containerInfo = this.DataType.ToContainerInfo(null);
                foreach (var name in containerInfo.GetResolvableNames(checkList, localOnly, matchingName))
                {
                    yield return name;
                }

                if (this.ContextContainerInfo != null)
                {
                    foreach (var name in this.ContextContainerInfo.GetResolvableNames(checkList, localOnly, matchingName))
                    {
                        // Paths from the context container are extended with this field before
                        // being yielded, so they resolve through it.
                        name.AppendGetContextContainer(this);
                        yield return name;
                    }
                }
            }
        }

        #endregion

        #region (Properties overridden from Info)


        #region StoresExecutionResult

        /// <automatic />
        public override
        bool
        StoresExecutionResult
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region MayBeDirtyMarked

        /// <automatic />
        public override
        MarkDirtyBehavior
        MarkDirtyBehavior
        {
            get
            {
                // Only calculated fields mark anything dirty: just-in-time fields mark dependents
                // only, the others also mark the agenda, and plain fields return None.
                if (IsCalculatedField)
                {
                    return OnlyCalculateJustInTime ? MarkDirtyBehavior.MarkDependentsOnly : MarkDirtyBehavior.MarkDependentsAndAgenda;
                }
                return MarkDirtyBehavior.None;
            }
        }

        #endregion

        #region Class is intrinsically a DependencyPublisher

        /// <automatic />
        public override
        bool
        DependencyPublisher
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Class is intrinsically a DependencyOwner

        /// <automatic />
        public override
        bool
        DependencyOwner
        {
            get
            {
                // Every field publishes dependencies, but only calculated fields own them.
                return this.IsCalculatedField;
            }
        }

        #endregion

        #endregion

        #region Build()

        protected override
        void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            // After the base build, the steps run in a fixed order: calculation, value-list field,
            // context container, buildable data type, then constraints.
            base.Build(engine, taskFrame);

            if (IsCalculatedField)
            {
                BuildAsCalculatedField(engine, taskFrame);
            }

            if (HasAssociatedValueList && AssociatedValueList.RequiresStateToResolve)
            {
                // Note:
                // For expediency, we will assume that if _any_ of the value list pass-through parameters require
                // state to resolve, then all the pass-through parameters require state to resolve. Otherwise, we
                // would have to build each value list parameter field and decide if it requires state.
                BuildFieldValueListField(taskFrame, engine);

            }
            // The context container is built under this field's task frame whenever one is set.
            if (HasContextContainer)
            {
                engine.BuildInfo(taskFrame, ContextContainerInfo);
            }
            // Data types that implement IBuildableInfo are built through the engine as part of
            // this field.
            if (this.DataType is IBuildableInfo)
            {
                engine.BuildInfo(taskFrame, (IBuildableInfo) this.DataType);
            }
            if (FieldConstraints_HasMembers)
            {
                // Constraints compile under one "Constraints" frame. Each catches and records its
                // own BuildException, so one bad constraint does not stop the rest.
                using (var frame = taskFrame.BeginFrame("Constraints"))
                {
                    foreach (var fieldConstraint in FieldConstraints)
                    {
                        fieldConstraint.Build(engine, frame);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a Boolean that indicates whether this field selects a context container (scope or collection).
        /// </summary>
        /// <automatic />
        public
        bool
        HasContextContainer
        {
            get
            {
                return ContextContainerInfo != null;
            }
        }

        /// <summary>
        /// Gets the SchemaEndPointXmlInfo associated with the field.
        /// </summary>
        /// <automatic />
        public
        SchemaEndPointXmlInfo
        SchemaEndPointXmlInfo
        {
            get
            {
                // Reads through ParentContainer, so this property needs a parent container.
                return ParentContainer.SchemaEndPointXmlInfo;
            }
        }

        /// <summary>
        /// Adds the system calculated field associated to this field that provides the field value list.
        /// </summary>
        /// <param name="parentTaskFrame"></param>
        /// <param name="engine"></param>
        public void BuildFieldValueListField(BuildTaskFrame parentTaskFrame, BuildEngine engine)
        {
            //This section builds a System Calculated field to hold the resultant value list result for the actual field defined
            var valueListField =
             FieldDefLoader.AppendNewFieldInfo(this.ParentContainer, this.Name + "__valueList", engine.DataTypes.ValueList);
            // The new field is a system, calculated field with the Infinite execution model and
            // the engine's ValueList type, and its type marks it for the execution log.
            valueListField.SystemFieldType = SystemFieldType.AssociatedValueListField;
            valueListField.IsSystemField = true;
            valueListField.IsCalculatedField = true;
            // For a field named State, the generated field is "State__valueList" and calculates
            // "GetFieldValueList(State)".
            valueListField.CalculationSourceExpression = string.Format("GetFieldValueList({0})", Name);
            valueListField.ExecutionModel = ExecutionModel.Infinite;
            this.ValueListFieldInfo = valueListField;

            // Built at once. Being calculated, it goes through BuildAsCalculatedField; being a
            // system field, it skips the container/collection check and compiles its expression.
            engine.BuildInfo(parentTaskFrame, valueListField);
        }

        #endregion

        #endregion

        #endregion

        #region Private stuff
        private
        void
        BuildAsCalculatedField(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            // Every calculated field is routed to the calculated-field execute function, whichever
            // branch below runs.
            this.FunctionId = FunctionIds.Execute.Fields.ExecuteCalculatedFieldFunction;
            if (this.CalculationEvalInfo == null)
            {
                // Non-system fields of container or collection type cannot be calculated. An
                // authoring error under the local name "Calculation" is recorded, and the
                // calculation is replaced by an eval that raises that error.
                if (!IsSystemField && (DataType.IsContainer || DataType.IsCollection))
                {
                    var error = engine.RecordAuthoringError
                    (
                        // The owner of the error
                        this,

                        // The local name of the error, to identify it uniquely within the Info
                        "Calculation",

                        // The build exception to record
                        new BuildException(AuthoringErrorMessages.Factory.FieldCalculationNotSupported())
                    );

                    // Replace the calculation with an expression that will emit an authoring error
                    this.CalculationEvalInfo = engine.BuildEvalToRaiseAuthoringError(error);
                }
                else
                {
                    // Otherwise, the authored expression is compiled in a context sourced from
                    // this field, with any error recorded under the local name "Calculation".
                    this.CalculationEvalInfo = engine.BuildEvalInfoForAuthoredValueExpressionWithErrorCheck(
                        taskFrame,
                        this,
                        "Calculation",
                        EvalSchemaContext.NewFromSource(this),
                        CalculationSourceExpression);
                }
            }
            // Both values are assigned on every path, including when CalculationEvalInfo was
            // already set.
            this.RingNumber = 5;
            this.IntraRingSequence = 0;
        }


        #region Tracing

        private
        static
        class TraceLiterals
        {
            public const string Value = "Value";
        }


        /// <summary>
        /// Yields nested calculation events in three groups: non-error events as they arrive, then
        /// one event for this field, then the error events held back in subCalcEvents. For
        /// sub-events A, Err1 and B, the output is A, B, self, Err1.
        /// </summary>
        private
        IEnumerable<TraceEventFrameSet>
        GenerateTraceEvent_PreEmpt(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, System.Guid languageRuleDefId, System.Guid legacyDecisionTableDefId)
        {
            // Pre-empt for calcs in tracing
            var subCalcEvents = new List<TraceEventFrameSet>();
            foreach (var child in EvalInfo.GenerateNestedCalculationTraceEvents(parentEventId, frame, infoResolver, languageRuleDefId))
            {
                if (child.TraceEvent.ActivityType == TraceActivityType.Error)
                {
                    subCalcEvents.Add(child);
                    continue;
                }

                yield return child;
            }

            // Since we have diverted tracing to the element contained in Value aspect, we need to create an instance
            // of ourself so the trace will include a reference back to this field info.
            var valueChild = frame.GetNonPassthroughChildFrames().ToArray().FirstOrDefault(child => LogicInfoArgument.Expression.EqualsName(child.Name));
            // The self event's kind depends on valueChild, the first non-passthrough child frame
            // named like LogicInfoArgument.Expression. With no match, it is ProcessField with a
            // null result; for a classification, Classification with the classification's display
            // name; otherwise, ProcessCalculation. The last two take the child's result and record
            // the child under "Value".
            var selfEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.Unknown, null, null, true, languageRuleDefId, legacyDecisionTableDefId);
            if (valueChild == null)
            {
                // Null result, assume all sub-calcs were errors
                selfEvent.ActivityType = TraceActivityType.ProcessField;
                selfEvent.Result = null;
            }
            else if (IsClassification)
            {
                // This cast assumes that IsClassification is true only on ClassificationInfo
                // instances. The classification's display name replaces the field's own.
                var cInfo = (ClassificationInfo)this;
                selfEvent.DisplayName = cInfo.DisplayName;
                selfEvent.ActivityType = TraceActivityType.Classification;
                selfEvent.Result = valueChild.Result;
                selfEvent.AddEvaluation(TraceLiterals.Value, valueChild, infoResolver);
            }
            else
            {
                selfEvent.ActivityType = TraceActivityType.ProcessCalculation;
                selfEvent.Result = valueChild.Result;
                selfEvent.AddEvaluation(TraceLiterals.Value, valueChild, infoResolver);
            }

            yield return new TraceEventFrameSet(selfEvent);

            // Add the error trace events from the sub-calcs
            foreach (var child in subCalcEvents)
            {
                yield return child;
            }
        }

        #endregion

        #region ITraceEventInfo Implementation

        /// <automatic />
        IEnumerable<TraceEventFrameSet>
        ITraceEventInfo.GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, System.Guid languageRuleDefId, System.Guid legacyDecisionTableDefId)
        {
            // System fields produce no trace events, except classification fields.
            if (IsSystemField && SystemFieldType != SystemFieldType.ClassificationField)
            {
                yield break;
            }

            // Calculated fields use only the pre-empting path and then stop.
            if (IsCalculatedField)
            {
                foreach (var child in GenerateTraceEvent_PreEmpt(parentEventId, frame, infoResolver, languageRuleDefId, legacyDecisionTableDefId))
                {
                    yield return child;
                }
                yield break;
            }

            TraceEvent traceEvent;
            if (IsCollection)
            {
                // A collection frame with a member name traces one member: for collection Orders
                // and member "3", the display name becomes "Orders(3)". The result holds the
                // elapsed-milliseconds aspect and the state identifier is copied from the frame.
                // Without a member name, the whole collection is traced instead.
                var memberName = frame.GetAspectValue(InstrumentationPayloadNames.CollectionMemberName.ToString());
                if (!string.IsNullOrEmpty(memberName))
                {
                    traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ProcessCollectionMember, null, null, false, languageRuleDefId, legacyDecisionTableDefId);
                    traceEvent.DisplayName = string.Format("{0}({1})", traceEvent.DisplayName, memberName);
                    traceEvent.Result = frame.GetAspectValue(InstrumentationPayloadNames.TimeElapsedMillis.ToString());
                    traceEvent.StateIdentifier = frame.GetAspectValue(InstrumentationPayloadNames.StateId.ToString());
                    yield return new TraceEventFrameSet(traceEvent, frame.GetNonPassthroughChildFrames());
                }
                else
                {
                    traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ProcessCollection, null, null, false, languageRuleDefId, legacyDecisionTableDefId);
                    yield return new TraceEventFrameSet(traceEvent, frame.GetNonPassthroughChildFrames());
                }
                yield break;
            }

            // A plain field gets a single ProcessField event followed by its non-passthrough child
            // frames.
            traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ProcessField, null, null, false, languageRuleDefId, legacyDecisionTableDefId);
            yield return new TraceEventFrameSet(traceEvent, frame.GetNonPassthroughChildFrames());
        }

        #endregion

        /// <summary>
        /// Lazily yields the rule sets in the context container's ChildLogic whose ExecutionModel
        /// is not Explicit; the result is empty without a context container, and each enumeration
        /// reads ChildLogic again.
        /// </summary>
        public IEnumerable<RuleSetInfo> AutoFireRuleSets
        {
            get
            {
                if (this.HasContextContainer)
                {
                    foreach (var ruleSet in this.ContextContainerInfo.ChildLogic.OfType<RuleSetInfo>().Where(ruleSet=>ruleSet.ExecutionModel!=ExecutionModel.Explicit))
                    {
                        yield return ruleSet;
                    }
                }
            }
        }
        #endregion

        #region Added properties
        /// <automatic />
        public
        bool
        XmlIsSimpleContentValue
        {
            get
            {
                // An empty XmlName is not null, so it counts as not simple content.
                return XmlName == null;
            }
        }
        #endregion
        #region Added properties
        /// <summary>
        /// Indentification that it is a field.
        /// </summary>
        /// <value>
        /// true, always.
        /// </value>
        public
        override
        bool
        IsField
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the is implicit parent context field.
        /// </summary>
        /// <value>
        /// The is implicit parent context field.
        /// </value>
        public
        override
        bool
        IsImplicitParentContextField
        {
            get
            {
                // True when the data type is a container whose parent container field is this same
                // field, matched by InfoId. A false IsContainer short-circuits the check before
                // either cast runs.
                return
                    this.DataType.IsContainer
                    && ((ContainerInfo)this.DataType).HasParentContainerField
                    && ((ContainerInfo)this.DataType).ParentContainerFieldInfo.InfoId == this.InfoId;
            }
        }

        /// <summary>
        /// Gets the is complex field or collection.
        /// </summary>
        /// <value>
        /// The is complex.
        /// </value>
        public
        override
        bool
        IsComplex
        {
            get
            {
                // True for a complex field or a complex collection.
                return this.IsComplexField || this.IsComplexCollection;
            }
        }

        #endregion
    }
}
