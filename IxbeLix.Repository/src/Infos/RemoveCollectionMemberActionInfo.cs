/*
 * Represents an action that removes a member from a collection, carrying the authored collection
 * and index expressions from load through build to tracing. The nested loader copies the
 * definition's collection name and index expression into a new child info, but only after the
 * optimization check on its parent containers passes. Build then compiles the collection
 * expression, stops unless it yields a collection whose members are containers, and only then
 * compiles the index expression. At run time the trace event gets evaluation details for the
 * collection and member index arguments.
 */
namespace IxbeLix.Repository.Infos
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Builders;
	using Loaders;
	using Runtime.Tracing;
	using Runtime.Tracing.Events;
	using Runtime.Tracing.Frames;
	using RuleElements;

	internal class RemoveCollectionMemberActionInfo
		: ActionInfo
		, IRemoveCollectionMemberActionInfo
	{
		#region Private Fields

		/// <summary>
		/// Pairs each traced argument with the label shown in evaluation details;
		/// GenerateTraceEvent passes this array so the two arguments appear as "Collection" and
		/// "Member Index".
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
			new EvaluationDetailConfig[] {
				new EvaluationDetailConfig(LogicInfoArgument.TargetCollection, EvaluationDetailType.Evaluation, TraceLiterals.Collection),
				new EvaluationDetailConfig(LogicInfoArgument.MemberIndex, EvaluationDetailType.Evaluation, TraceLiterals.MemberIndex),
			};

		#endregion

		#region Initialization

		protected override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Marks the target collection as updated by this action and the index and where
		/// evaluations as consumed by it.
		/// </summary>
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, TargetCollectionEvalInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, RemoveMemberIndexEvalInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, RemoveMembersWhereEvalInfo);
		}

		#endregion

		#region Interface Implementations : IRemoveCollectionMemberActionInfo

		IEvalInfo IRemoveCollectionMemberActionInfo.TargetCollectionEvalInfo
		{
			get
			{
				return TargetCollectionEvalInfo;
			}
		}

		IEvalInfo IRemoveCollectionMemberActionInfo.RemoveMemberIndexEvalInfo
		{
			get
			{
				return RemoveMemberIndexEvalInfo;
			}
		}

		IEvalInfo IRemoveCollectionMemberActionInfo.RemoveMembersWhereEvalInfo
		{
			get
			{
				return RemoveMembersWhereEvalInfo;
			}
		}

		#endregion

		#region Properties

		public string TargetCollectionExpression { get; set; }

		public EvalInfo TargetCollectionEvalInfo { get; set; }

		public string RemoveMemberIndexSourceExpression { get; set; }

		public EvalInfo RemoveMemberIndexEvalInfo { get; set; }

		public EvalInfo RemoveMembersWhereEvalInfo { get; set; }

		#endregion

		protected override string GetIconName()
		{
			return "RemoveCollectionMember";
		}

		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			// Union drops items equal to ones already returned by the base, so such an entry is
			// listed only once.
			return base.GetLogicDebugItems().Union(new[] {	new LogicDebugItem("TargetCollectionEvalInfo", TargetCollectionEvalInfo),
														new LogicDebugItem("RemoveMemberIndexEvalInfo", RemoveMemberIndexEvalInfo),
														new LogicDebugItem("RemoveMembersWhereEvalInfo", RemoveMembersWhereEvalInfo)});
		}

		#region Code Generation

		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			// The action's own result is Boolean, whatever type the collection's members have.
			this.DataType = engine.DataTypes.Boolean;

			FunctionId = FunctionIds.RemoveCollectionMemberActionFunction;

			// One schema context, taken from this action, is used for both the collection and the
			// index expression.
			EvalSchemaContext evalSchemaContext = EvalSchemaContext.NewFromSource(this);
			TargetCollectionEvalInfo = engine.BuildEvalInfoToCollectionWithErrorCheck(taskFrame, this, "TargetCollection", evalSchemaContext,
																					  TargetCollectionExpression);

			// If the expression did not yield a collection type the build ends here, leaving the
			// index expression uncompiled and recording no error at this point.
			if (!TargetCollectionEvalInfo.ResultDataType.IsCollection)
				return;

			var collectionInfo = TargetCollectionEvalInfo.ResultDataType.ToCollectionInfo();

			// Only collections whose members are containers are accepted; a collection of plain
			// numbers, for example, records an authoring error against TargetCollection and skips
			// the index.
			if (!collectionInfo.MemberDataType.IsContainer)
			{
				engine.RecordAuthoringError(this, "TargetCollection", AuthoringErrorMessages.Factory.CollectionIsNotAComplexOrEntityCollection());
				return;
			}

			// Reached only when both checks above pass, so RemoveMemberIndexEvalInfo stays unset
			// whenever either one fails.
			RemoveMemberIndexEvalInfo = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "RemoveIndex", evalSchemaContext,
				RemoveMemberIndexSourceExpression);
		}

		#endregion

		#region Run-time
		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// The new trace event and EvaluationDetailConfigs go to the shared EvalInfo helper,
			// which produces the frame sets with the labelled argument details.
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.RemoveCollectionMemberAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId),
				frame, infoResolver, languageRuleDefId, true, true, EvaluationDetailConfigs);
		}

		#endregion

		#region RemoveCollectionMemberActionDefLoader Inner Class

		internal class RemoveCollectionMemberActionDefLoader
		{
			/// <summary>
			/// When the optimization check fails no info is created, so the definition has no
			/// action info at all.
			/// </summary>
			public static void LoadRemoveCollectionMemberActionDef(LogicDefLoadContext loadContext, RemoveCollectionMemberActionDef actionDef)
			{
				// First, make sure none of the parent rule logic containers are Optimized = false
				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
					return;

				// Only the raw expressions are stored here; Build compiles them later.
				RemoveCollectionMemberActionInfo actionInfo = loadContext.AddChildInfo<RemoveCollectionMemberActionInfo>(actionDef);
				actionInfo.TargetCollectionExpression = actionDef.CollectionName;
				actionInfo.RemoveMemberIndexSourceExpression = actionDef.MemberIndexExpression;
			}
		}

		#endregion RemoveCollectionMemberActionDefLoader Inner Class

	    #region TraceLiterals

        /// <summary>
        /// Labels used by EvaluationDetailConfigs for the trace evaluation details.
        /// </summary>
        private static class TraceLiterals
        {
            public const string Collection = "Collection";
            public const string MemberIndex = "Member Index";
        }

        #endregion
    }
}
