/*
 * Compiles an action that sorts a collection of complex or entity members by one or more member
 * expressions, and renders its trace. The loader fills TargetCollectionExpression and a list of
 * sort expressions with their directions. Build checks the collection, then
 * BuildEvalToSortCollection creates a SortCollectionEvalInfo whose sort values are built from each
 * expression in the collection's member context, and stores it in Action. The sort-expression
 * collection keeps a cached read-only copy and raises a has-members flag on its parent whenever it
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    #region Interface

    internal partial interface ISortCollectionActionInfo : IActionInfo
    {
        string TargetCollectionExpression { get; set; }
    }

    #endregion Interface

    #region Info Object
    internal class SortCollectionActionInfo : ActionInfo, ISortCollectionActionInfo
    {
        /// <summary>
        /// Created in Initialize and owned by this action. It stays null until Initialize has run.
        /// </summary>
        private SortCollectionActionInfoSortExpressionsCollection m_SortExpressions;
        #region Info Object members
        protected override void Initialize()
        {
            base.Initialize();
            m_SortExpressions = new SortCollectionActionInfoSortExpressionsCollection(this);
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            // Only the built sort evaluation is recorded as consumed. The individual sort
            // expressions add no usages of their own.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ((this as ISortCollectionActionInfo).Action));
        }

        #endregion Info Object members

        #region Action Info members

        IEvalInfo ISortCollectionActionInfo.Action
		{
			get { return this.Action; }
		}

        [InternalOnly]
        public EvalInfo Action { get; set; }

        public string TargetCollectionExpression { get; set; }

		public SortCollectionActionInfoSortExpressionsCollection SortExpressions
		{
			get { return m_SortExpressions; }
		}

		/// <summary>
		/// Set to true by SortExpressions on each add, remove or other change. Nothing here clears
		/// it again.
		/// </summary>
		public bool SortExpressions_HasMembers { get; set; }


		protected override string GetIconName()
		{
			return "SortCollection";
		}
		#endregion Action Info members

		#region Logic Info Members

		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			return base.GetLogicDebugItems().Union(new[]
			{
				new LogicDebugItem("Action", this.Action),
			});
		}
		#endregion Logic Info Members

        #region Info Object build members
        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);
            DataType = engine.DataTypes.Boolean;
            FunctionId = FunctionIds.SortCollectionActionFunction;
            var outerEvalContext = EvalSchemaContext.NewFromSource(this);
            // The target must be a collection. When its type is not one, Build returns without
            // recording a further error here.
            var targetCollectionEval = engine.BuildEvalInfoToCollectionWithErrorCheck(taskFrame, this, "TargetCollection", outerEvalContext, TargetCollectionExpression);

            if (!targetCollectionEval.ResultDataType.IsCollection) return;

            // Members must be containers; for example, a collection of numbers is rejected with an
            // error on TargetCollection.
            if (!targetCollectionEval.ResultDataType.ToCollectionInfo().MemberDataType.IsContainer)
            {
                engine.RecordAuthoringError(this, "TargetCollection", AuthoringErrorMessages.Factory.CollectionIsNotAComplexOrEntityCollection());
                return;
            }
            try
            {
                //have all name sorts been authored?
                if (SortExpressions.Any(sortExp => string.IsNullOrWhiteSpace(sortExp.SourceExpression)))
                {
                    // A single blank sort key stops the build before any sort value is compiled,
                    // so the sort evaluation is never partly built.
                    engine.RecordAuthoringError(this, "SortFields", AuthoringErrorMessages.Factory.PropertyIsBlank("SortKey"));
                    return;
                }

                // Any BuildException raised while compiling a sort key reaches the catch below and
                // is recorded on SortFields, leaving Action unset.
                Action = BuildEvalToSortCollection(engine, taskFrame, outerEvalContext,
                                                   new CheckedEvalToCollection(targetCollectionEval), SortExpressions);
            }
            catch (BuildException bex)
            {
                engine.RecordAuthoringError(this, "SortFields", bex);
            }
        }

        /// <summary>
        /// Shared builder. The result type is set to Null, and every sort expression is compiled in
        /// a member context opened on the checked collection, so each key is evaluated against one
        /// collection member.
        /// </summary>
        internal static SortCollectionEvalInfo BuildEvalToSortCollection(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext outerEvalContext, CheckedEvalToCollection checkedTargetCollectionEvalInfo, IEnumerable<SortCollectionSortExpressionInfo> sortExpressions)
        {
            var info = engine.NewInfo<SortCollectionEvalInfo>();
            info.FunctionId = FunctionIds.SortCollectionEvalFunction;
            info.FunctionSyntax = "SortCollection";
            info.TargetCollectionEval = checkedTargetCollectionEvalInfo.InnerEvalInfo;
            info.ResultDataType = engine.DataTypes.Null;
            EvalSchemaContext memberContext = outerEvalContext.BeginInnerCollectionMemberContext(checkedTargetCollectionEvalInfo);
            foreach (SortCollectionSortExpressionInfo sortExp in sortExpressions)
            {

                // Each call appends one sort value to info.SortValues, so the sort values keep the
                // order of the sequence passed in.
                sortExp.Build(engine, taskFrame, memberContext, info);
            }
            return info;
        }

        #endregion Info Object build members

        #region Trace Events & Execution/Debug Counts


        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            TraceEvent traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame,
                                                                  TraceActivityType.SortCollectionAction,
                                                                  null, frame.Result, false, languageRuleDefId, legacyDecisionTableDefId);

            // Here the trace result is frame.Result, and the details come from the composed Action
            // argument.
            return EvalInfo.GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, true, true, new EvaluationDetailConfig[] { new EvaluationDetailConfig(LogicInfoArgument.Action, EvaluationDetailType.ComposedAction) });
        }

        #endregion Trace Events & Execution/Debug Counts

        internal class SortCollectionActionDefLoader
        {
            public static void LoadSortCollectionActionDef(LogicDefLoadContext loadContext, SortCollectionActionDef actionDef)
            {
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef)) return;

                var info = loadContext.AddChildInfo<SortCollectionActionInfo>(actionDef);
                // With no collection element, TargetCollectionExpression stays null.
                if (actionDef.CollectionToSort != null)
                {
                    info.TargetCollectionExpression = actionDef.CollectionToSort.BuildFormattedRuleFormula();
                }

                foreach (NameSortOrderDef sortField in actionDef.SortFields)
                {
                    var sortExp = info.SortExpressions.AddNew();
                    sortExp.SourceExpression = sortField.Name;
                    // Only Descending maps to a descending sort; every other SortOrder value sorts
                    // ascending.
                    sortExp.SortDirection = sortField.SortOrder == SortOrder.Descending
                                                ? CollectionSortDirection.Descending
                                                : CollectionSortDirection.Ascending;
                }
            }
        }

    }

    internal class ReadOnlySortCollectionActionInfoSortExpressionsCollection : ReadOnlyInfoCollection<ISortCollectionSortExpressionInfo>, ISortCollectionActionInfoSortExpressionsCollection
	{
		internal ReadOnlySortCollectionActionInfoSortExpressionsCollection(System.Collections.Generic.List<ISortCollectionSortExpressionInfo> inner) : base(inner) { }
	}
    #endregion Info Object

    #region Visible collection
    internal class SortCollectionActionInfoSortExpressionsCollection : InfoCollection<SortCollectionSortExpressionInfo,
        ISortCollectionSortExpressionInfo>
    {
        public SortCollectionActionInfo SortCollectionActionInfo { get; private set; }

        public SortCollectionActionInfoSortExpressionsCollection(SortCollectionActionInfo parentInfo) : base(
            parentInfo.Provider)
        {
            SortCollectionActionInfo = parentInfo;
        }

        /// <summary>
        /// Cached read-only view, built on first access from a snapshot list. It is dropped on
        /// every change, so the next read rebuilds it.
        /// </summary>
        private ReadOnlySortCollectionActionInfoSortExpressionsCollection _readOnlyCopy = null;
        public ReadOnlySortCollectionActionInfoSortExpressionsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlySortCollectionActionInfoSortExpressionsCollection(this.ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Any change marks the parent as having members and discards the cached read-only
            // copy, even a removal that empties the list.
            SortCollectionActionInfo.SortExpressions_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
    #endregion Readonly/Visible collections
}
