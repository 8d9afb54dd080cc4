/*
 * Defines the action that copies members from a source collection into a target collection,
 * optionally filtered and sorted, together with the collection of sort expressions it owns. The
 * nested loader fills the info from its definition: both collection formulas, the copy mode,
 * whether to clear the target first, an optional member filter, and one sort entry per sort field.
 * Build checks that both collections resolve and hold container members, then builds an optional
 * sort of the target and the copy evaluation itself. The sort expression collection keeps a cached
 * read-only view and drops it whenever its contents change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Read-only wrapper over a list of sort expressions, exposed through the action's interface.
	/// </summary>
	internal class ReadOnlyCopyCollectionActionInfoSortExpressionsCollection : ReadOnlyInfoCollection<ISortCollectionSortExpressionInfo>, ICopyCollectionActionInfoSortExpressionsCollection
	{
		internal ReadOnlyCopyCollectionActionInfoSortExpressionsCollection(List<ISortCollectionSortExpressionInfo> inner)
			: base(inner)
		{
		}
	}

	/// <summary>
	/// Owns the sort expressions of one copy action and flags the parent as soon as its contents
	/// change.
	/// </summary>
	internal class CopyCollectionActionInfoSortExpressionsCollection : InfoCollection<SortCollectionSortExpressionInfo, ISortCollectionSortExpressionInfo>
	{
        private ReadOnlyCopyCollectionActionInfoSortExpressionsCollection _readOnlyCopy;

		public CopyCollectionActionInfo CopyCollectionActionInfo { get; private set; }

		/// <summary>
		/// Takes the provider the parent holds at the moment of construction.
		/// </summary>
		public CopyCollectionActionInfoSortExpressionsCollection(CopyCollectionActionInfo parentInfo)
			: base(parentInfo.Provider)
		{
			CopyCollectionActionInfo = parentInfo;
		}

		/// <summary>
		/// Built lazily from ToReadOnlyList and reused until the next change. A caller that kept an
		/// earlier instance keeps that older snapshot.
		/// </summary>
		public ReadOnlyCopyCollectionActionInfoSortExpressionsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyCopyCollectionActionInfoSortExpressionsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Set on any change, removals included, and never reset to false here.
			CopyCollectionActionInfo.SortExpressions_HasMembers = true;
			// Dropping the cache makes the next ReadOnly read build a fresh snapshot.
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

    internal class CopyCollectionActionInfo : ActionInfo, ICopyCollectionActionInfo
	{
		private CopyCollectionActionInfoSortExpressionsCollection _sortExpressions;

		protected override void Initialize()
		{
			base.Initialize();
			// The collection captures this info's Provider at the moment it is created here.
			_sortExpressions = new CopyCollectionActionInfoSortExpressionsCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// The copy and sort evaluations are registered as consumed, and the target collection
			// evaluation as updated. Any of them can still be null: CopyAction is set only at the
			// end of Build, and SortAction only when sort fields exist.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, CopyAction);
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, TargetCollectionEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SortAction);
		}

		// Interface members
		IEvalInfo ICopyCollectionActionInfo.CopyAction => CopyAction;
		IEvalInfo ICopyCollectionActionInfo.TargetCollectionEval => TargetCollectionEval;
		IEvalInfo ICopyCollectionActionInfo.SortAction => SortAction;

		// Variable declarations
		public EvalInfo CopyAction { get; set; }
		public string TargetCollectionExpression { get; set; }
		public EvalInfo TargetCollectionEval { get; set; }
		public string SourceCollectionExpression { get; set; }
        public string MemberFilterExpression { get; set; }
		public CopyMode CopySourceMembersMode { get; set; }
		public bool ClearTargetCollection { get; set; }
		/// <summary>
		/// Assigned only in Initialize, so it is non-null once the info has been initialized.
		/// </summary>
		public CopyCollectionActionInfoSortExpressionsCollection SortExpressions => _sortExpressions;
	    /// <summary>
	    /// Turned true by the sort expression collection's change handler, not by this class.
	    /// </summary>
	    public bool SortExpressions_HasMembers { get; set; }
		public EvalInfo SortAction { get; set; }
		public string ExistingContainerLookupKey { get; set; }

		protected override string GetIconName()
		{
			return "CopyCollection";
		}

		/// <summary>
		/// Traced as composed actions, in this order: copy, then sort.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
		{
			new EvaluationDetailConfig(LogicInfoArgument.CopyAction, EvaluationDetailType.ComposedAction),
			new EvaluationDetailConfig(LogicInfoArgument.SortAction, EvaluationDetailType.ComposedAction), 
		};

		/// <summary>
		/// Yields only these two items. Unlike the other actions in these files, it does not
		/// include the base items.
		/// </summary>
		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			yield return new LogicDebugItem("CopyAction", CopyAction);
			yield return new LogicDebugItem("SortAction", SortAction);
		}

        /// <summary>
        /// Build passes this method to the copy builder as a delegate, and only when filter text
        /// exists. The filter formula is built in whatever schema context it is given, and errors
        /// are tagged MemberFilter.
        /// </summary>
        protected EvalInfo BuildMemberFilterEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext)
        {
	        EvalInfo MemberFilterEvaluatorFunc() => engine.BuildEvalInfo(taskFrame, evalSchemaContext, MemberFilterExpression);
	        return engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "MemberFilter", MemberFilterEvaluatorFunc);
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			DataType = engine.DataTypes.Boolean;
			FunctionId = FunctionIds.CopyCollectionActionFunction;
		    // A fixed key string, set on every build regardless of the definition.
		    ExistingContainerLookupKey = "ExistingContainerLookupKey";

            var valueSchemaContext = EvalSchemaContext.NewFromSource(this);
			// Both collections are built in the same schema context taken from this info.
			TargetCollectionEval = engine.BuildEvalInfoToCollectionWithErrorCheck(taskFrame, this, "TargetCollection", valueSchemaContext, TargetCollectionExpression);
            EvalInfo sourceCollectionEval = engine.BuildEvalInfoToCollectionWithErrorCheck(taskFrame, this, "SourceCollection", valueSchemaContext, SourceCollectionExpression);
			// If either side already carries an authoring error, the rest of the build is skipped,
			// which leaves CopyAction and SortAction unset.
			if (TargetCollectionEval is AuthoringErrorEvalInfo || sourceCollectionEval is AuthoringErrorEvalInfo) return;

		    var targetCollectionInfo = TargetCollectionEval.ResultDataType.ToCollectionInfo();
		    var sourceCollectionInfo = sourceCollectionEval.ResultDataType.ToCollectionInfo();

		    // Each check tests that each side's member type is a container and records one error
		    // for each side that fails.
		    if (!EnsureTargetAndSourceAreNotMappedPrimitiveCollection(engine, targetCollectionInfo, sourceCollectionInfo)) return;
            if (!EnsureTargetAndSourceAreComplexOrEntityCollection(engine, targetCollectionInfo, sourceCollectionInfo)) return;

            // Sorting is built only when sort fields were loaded, and its input is the target
            // collection, not the source.
            if (SortExpressions != null && SortExpressions.Count > 0)
			{
				EvalInfo SortAndApplyEvalInfoFunc() => SortCollectionActionInfo.BuildEvalToSortCollection(engine, taskFrame, EvalSchemaContext.NewFromSource(this), new CheckedEvalToCollection(TargetCollectionEval), SortExpressions);

				// Errors in the sort build are recorded under SortFields.
				SortAction = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "SortFields", SortAndApplyEvalInfoFunc);
			}

            // Stays null when there is no filter text, and is then passed to the copy builder as
            // null.
            System.Func<BuildEngine, BuildTaskFrame, EvalSchemaContext, EvalInfo> buildMemberFilter = null;
            if (!string.IsNullOrEmpty(MemberFilterExpression))
            {
                buildMemberFilter = BuildMemberFilterEvalInfo;
            }

            // Source and target are wrapped as checked container collections, since the checks
            // above passed. The copy mode, ClearTargetCollection, the optional filter callback and
            // a fresh empty container stack go along with them.
            EvalInfo CopyActionEvalInfoFunc() => engine.BuildEvalToCopyCollection(taskFrame, EvalSchemaContext.NewFromSource(this), new CheckedEvalToComplexOrEntityCollection(sourceCollectionEval),
                new CheckedEvalToComplexOrEntityCollection(TargetCollectionEval), CopySourceMembersMode, ClearTargetCollection, buildMemberFilter, new Stack<ContainerInfo>());
	        CopyAction = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "CopyAction", CopyActionEvalInfoFunc);
        }

        /// <summary>
        /// Returns false when either side's member type is not a container. It records one error
        /// per failing side before returning, so both problems can surface in a single build.
        /// </summary>
        private bool EnsureTargetAndSourceAreComplexOrEntityCollection(BuildEngine engine, CollectionInfo targetCollectionInfo, CollectionInfo sourceCollectionInfo)
	    {
	        bool success = true;

	        if (!targetCollectionInfo.MemberDataType.IsContainer)
	        {
	            engine.RecordAuthoringError(
	                this, "TargetCollection", AuthoringErrorMessages.Factory.CollectionIsNotAComplexOrEntityCollection());

	            success = false;
	        }

	        if (!sourceCollectionInfo.MemberDataType.IsContainer)
	        {
	            engine.RecordAuthoringError(
	                this, "SourceCollection", AuthoringErrorMessages.Factory.CollectionIsNotAComplexOrEntityCollection());

	            success = false;
	        }

	        return success;
	    }

	    /// <summary>
	    /// Applies the same container test as EnsureTargetAndSourceAreComplexOrEntityCollection and
	    /// records the same message for each failing side.
	    /// </summary>
	    private bool EnsureTargetAndSourceAreNotMappedPrimitiveCollection(BuildEngine engine, CollectionInfo targetCollectionInfo, CollectionInfo sourceCollectionInfo)
	    {
	        bool success = true;

            if (!targetCollectionInfo.MemberDataType.IsContainer)
            {
                success = false;
                engine.RecordAuthoringError(this, "TargetCollection",
                    AuthoringErrorMessages.Factory.CollectionIsNotAComplexOrEntityCollection());
            }
            if (!sourceCollectionInfo.MemberDataType.IsContainer)
	        {
	            success = false;
	            engine.RecordAuthoringError(this, "SourceCollection",
	                AuthoringErrorMessages.Factory.CollectionIsNotAComplexOrEntityCollection());
	        }

	        return success;
	    }

	    public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, System.Guid languageRuleDefId, System.Guid legacyDecisionTableDefId)
		{
			// Creates one trace event of the CopyCollectionAction type and lets the shared helper
			// add the detail entries listed in EvaluationDetailConfigs.
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(
				infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.CopyCollectionAction,
                languageRuleDefId: languageRuleDefId, legacyDecisionTableDefId: legacyDecisionTableDefId), frame, infoResolver, languageRuleDefId,
			   true, true, EvaluationDetailConfigs);
		}

		internal class CopyCollectionActionDefLoader
		{
			public static void LoadCopyCollectionActionDef(LogicDefLoadContext loadContext, CopyCollectionActionDef actionDef)
			{
			    // Either failed check ends loading with no info added.
			    if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef)) return;
			    if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotRootMemberOfSequentialRuleset(loadContext, actionDef)) return;

                var actionInfo = loadContext.AddChildInfo<CopyCollectionActionInfo>(actionDef);
                if (actionDef.ToCollection != null)
				{
					actionInfo.TargetCollectionExpression = actionDef.ToCollection.BuildFormattedRuleFormula();
				}
				if (actionDef.FromCollection != null)
				{
					actionInfo.SourceCollectionExpression = actionDef.FromCollection.BuildFormattedRuleFormula();
				}
				// An invalid mode is recorded as an authoring error, but loading continues and the
				// mode is still stored below.
				if (!actionDef.CopyMode.IsValid(CopyMode.ByReference))
				{
					loadContext.InfoLoadEngine.RecordAuthoringError(actionDef, "CopyMode", AuthoringErrorMessages.Factory.CopyModeInvalid(actionDef.CopyMode.ToString()));
				}
				actionInfo.CopySourceMembersMode = actionDef.CopyMode;
				// Inverted: the definition says whether to append, and the info says whether to
				// clear. For example, AppendToTargetCollection false gives ClearTargetCollection
				// true.
				actionInfo.ClearTargetCollection = !actionDef.AppendToTargetCollection;
			    if (actionDef.CopyFromCollectionMemberFilter != null)
			    {
			        actionInfo.MemberFilterExpression = actionDef.CopyFromCollectionMemberFilter.BuildFormattedRuleFormula();
			    }

				// Set up sort criteria.
				foreach (NameSortOrderDef sortExpressionDef in actionDef.SortFields)
				{
					// Each sort field becomes one entry. Any sort order other than Descending is
					// stored as Ascending.
					var sortExpressionInfo = actionInfo.SortExpressions.AddNew();
					sortExpressionInfo.SourceExpression = sortExpressionDef.Name;
					sortExpressionInfo.SortDirection = (sortExpressionDef.SortOrder == SortOrder.Descending)
						? CollectionSortDirection.Descending
						: CollectionSortDirection.Ascending;
				}
			}
		}
	}
}
