/*
 * Base for rule logic elements, which are info objects tied optionally to the source definition
 * they were transformed from. It records usage links to that definition and routes build errors to
 * an owner. It derives full names and dependency behaviour from the element's logical parent
 * container and its LogicDependencyRole. It also builds debug strings and default trace events,
 * and flags metrics when the element sits outside a language rule. Logic elements can never be
 * read or assigned as author values.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Vocabulary;
		using IxbeLix.Repository.RuleElements;

	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;
	
	#endregion

	#region Info Class
	internal abstract class LogicInfo : ValueInfo, ILogicInfo, IExecutableInfo, ITraceEventInfo, ILogicDebugString
	{
		#region Explicit IInfoMethods
		protected override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Records two ChildOf links: the source definition under the logical parent container, and
		/// this element under the source definition. Without a source definition nothing is added.
		/// </summary>
		private void OnAppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			if (AssociatedSourceDefInfo != null)
			{
				infoUsageTable.AddUsage(AssociatedSourceDefInfo, InfoUsageType.ChildOf, this.LogicalParentContainer);
				infoUsageTable.AddUsage(this, InfoUsageType.ChildOf, AssociatedSourceDefInfo);
			}
		}
		
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			OnAppendInfoUsages(infoUsageTable);
		}
		#endregion
		
		#region Explicit Accessors
		ITransformedSourceDefInfo ILogicInfo.AssociatedSourceDefInfo
		{
			get { return AssociatedSourceDefInfo; }
		}
		#endregion
		#region Grammar Info
		public LogicDependencyRole LogicDependencyRole {
			get;
			set;
		}
	
		#endregion

		#region Public Properties
		public bool IsVisibleToAuthor {
			get;
			set;
		}
	
		
		
		public TransformedSourceDefInfo AssociatedSourceDefInfo {
			get;
			set;
		}
	
		#endregion

		#region Misc Props
		protected virtual bool IsLegacyDecisionTable
		{
			get { return false; }
		}

		protected virtual bool IsLegacyDecisionTableRow
		{
			get { return false; }
		}

		protected virtual bool IsLanguageRule
		{
			get { return AssociatedSourceDefInfo is LanguageRuleInfo; }
		}

		bool ILogicInfo.IsLegacyDecisionTable
		{
			get { return IsLegacyDecisionTable; }
		}

		bool ILogicInfo.IsLegacyDecisionTableRow
		{
			get { return IsLegacyDecisionTableRow; }
		}

		bool ILogicInfo.IsLanguageRule
		{
			get { return IsLanguageRule; }
		}

		public override bool IsRuleElement
		{
			get { return true; }
		}

		protected override Guid GetBuildErrorOwnerDefGuid()
		{
			// Owner chosen in order: this element if visible to the author, else its source
			// definition, else a buildable logical parent, else this element after all.
			return (IsVisibleToAuthor)
					   ? base.GetBuildErrorOwnerDefGuid()
					   : (AssociatedSourceDefInfo != null)
							 ? ((IBuildErrorOwner)AssociatedSourceDefInfo).GetBuildErrorOwnerDefGuid()
							 : ((LogicalParentContainer as IBuildableInfo) != null)
								   ? ((IBuildableInfo) LogicalParentContainer).GetBuildErrorOwnerDefGuid()
								   : base.GetBuildErrorOwnerDefGuid();
		}

		/// <summary>
		/// Always refuses and hands back the reason message; logic elements are not assignable
		/// values.
		/// </summary>
		public override bool SupportsAuthoredValueAssignment(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
		{
			reasonForNotSupporting = AuthoringErrorMessages.Factory.AuthorAssignmentOfLogicElementsIsNotSupported();
			return false;
		}

		/// <summary>
		/// Always refuses reads as well, with its own reason message.
		/// </summary>
		public override bool SupportsAuthoredValueAccess(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
		{
			reasonForNotSupporting = AuthoringErrorMessages.Factory.AuthorAccessToLogicElementsIsNotSupported();
			return false;
		}

		internal bool IsDescendentOf(ILogicalContainerInfo logicalContainerInfo)
		{
			// Walks up through LogicInfo parents: for A inside B inside container C,
			// A.IsDescendentOf(C) checks B, then B checks C and returns true. The walk stops false
			// at the first parent that is not a LogicInfo.
			return (LogicalParentContainer == logicalContainerInfo) || (LogicalParentContainer is LogicInfo && ((LogicInfo)LogicalParentContainer).IsDescendentOf(logicalContainerInfo));
		}

		public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			// The check list stops a second visit to the same InfoId, which ends cycles. A
			// local-only lookup yields nothing because the element offers no names of its own.
			// Otherwise the lookup is passed whole to the logical parent.
			if (checkList.FailedToAdd(InfoId)) yield break;
			if (localOnly) yield break;

			foreach (ResolvableNamePath path in LogicalParentContainer.GetResolvableNames(checkList, false, matchingName))
				yield return path;
		}
		#endregion
		#region Value Info Augments

		public override bool DependencyPublisher
		{
			get { return true; }
		}

		/// <summary>
		/// Only the two owner roles own dependencies; SequenceChild, None and any other role do
		/// not.
		/// </summary>
		public override bool DependencyOwner
		{
			get
			{
				switch (LogicDependencyRole)
				{
					case LogicDependencyRole.OptimizedOwner:
					case LogicDependencyRole.SequenceOwner:
						return true;
					default:
						return false;
				}
			}
		}

		public override MarkDirtyBehavior MarkDirtyBehavior
		{
			get
			{
				switch (LogicDependencyRole)
				{
					case LogicDependencyRole.OptimizedOwner:
					case LogicDependencyRole.SequenceOwner:
						// Among owners, an OptimizedRuleInfo reacts only when its rule condition
						// changes, and every other owner marks dependents and the agenda. All
						// non-owner roles mark nothing.
						return (this is OptimizedRuleInfo)
						       	? MarkDirtyBehavior.IfRuleConditionChangedThenAgendaAndDirty
						       	: MarkDirtyBehavior.MarkDependentsAndAgenda;
					case LogicDependencyRole.SequenceChild:
						return MarkDirtyBehavior.None;
					case LogicDependencyRole.None:
						return MarkDirtyBehavior.None;
					default:
						return MarkDirtyBehavior.None;
				}
			}
		}

		public override string FullName
		{
			get {
				// With parent full name "P", group key "G" and Name "N", the result is "P.G.N"
				// when the parent includes that key, and "P.N" otherwise or when the key is null
				// or empty.
				return (!string.IsNullOrEmpty(LogicalGroupKey) && LogicalParentContainer.IncludeGroupKeyInChildrenFullName(LogicalGroupKey))
						   ? LogicalParentContainer.FullName + "." + LogicalGroupKey + "." + Name
						   : LogicalParentContainer.FullName + "." + Name;
			}
		}
		#endregion

		#region ILogicDebugString Implementation

		public virtual string LogicDebugString
		{
			get
			{
				// A TemplatedLogicInfo named "R1" with no debug items gives
				// "R1->TemplatedLogicInfo()". Otherwise the comma-joined items are wrapped in
				// parentheses and formatted as an expression.
				var functionName = Name + "->" + GetType().Name;
				var logicDebugItems = GetLogicDebugItems().ToList();

				if (logicDebugItems.Count == 0)
					return functionName + "()";

				return functionName + EvalInfo.FormatExpressionForDebug("(" + string.Join(",", logicDebugItems.Select(item => item.ToString())) + ")");
			}
		}

		/// <summary>
		/// Empty by default, which produces the bare "()" form above; subclasses yield their
		/// arguments.
		/// </summary>
		public virtual IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			yield break;
		}

		#endregion

		#region Other Methods

		/// <summary>
		/// Takes the current number and returns the next free one: called with 5, it stores 5 and
		/// returns 6.
		/// </summary>
		public virtual int SetLogicIntraRingSequence(int nextSequence)
		{
			IntraRingSequence = nextSequence;
			return ++nextSequence;
		}

		public virtual IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// Default event: activity Unknown, no display-name override, valueChanged false, and
			// the frame's own result.
			TraceEvent traceEvent = infoResolver.CreateTraceEvent(
				parentEventId: parentEventId,
				rootFrame: frame,
				activityType: TraceActivityType.Unknown,
				displayNameOverride: null,
				result: frame.Result,
				valueChanged: false,
				languageRuleDefId: languageRuleDefId,
				legacyDecisionTableDefId: legacyDecisionTableDefId);

			// The non-passthrough child frames go back with the event so the caller can trace them
			// beneath it.
			yield return new TraceEventFrameSet(traceEvent, frame.GetNonPassthroughChildFrames());
		}

		public virtual bool UsesAlternativeConcatSyntaxInArgument(IEvalInfo info)
		{
			return false;
		}

		public override string ToString()
		{
			return Name;
		}

		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);

			// Version selection formulas are checked only when a source definition exists, using
			// its overridden version date expressions.
			if(AssociatedSourceDefInfo != null)
				engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), AssociatedSourceDefInfo, AssociatedSourceDefInfo.OverriddenVersionDateExpressions);
		}

		public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
		{
			// The source definition's formulas win; the base lookup is used when there is no
			// source definition or it returns none.
			VersionSelectionFormulasInfo versionSelectionFormulas = AssociatedSourceDefInfo?.GetVersionSelectionFormulas();
			if (versionSelectionFormulas != null)
				return versionSelectionFormulas;
			return base.GetVersionSelectionFormulas(engine);
		}


		public void CheckAppendMetricInfo(BuildEngine engine, BuildTaskFrame taskFrame, RuleElementDef ruleElement)
		{
			// Both this element and its parent container are flagged, so the container knows it
			// holds metric values.
			if (ruleElement.IsMetric && !IsInsideLanguageRule(ruleElement))
			{
				IsMetric = true;
				ParentContainer.ContainsMetricValues = true;
			}
		}

		private static bool IsInsideLanguageRule(RuleElementDef ruleElement)
		{
			// Climbs the definition parents: true at the first LanguageRuleDef, false at a missing
			// parent or a RuleSetDefBase boundary.
			if (ruleElement is LanguageRuleDef)
				return true;

			var parentRuleElement = ruleElement.Parent as RuleElementDef;
			if(parentRuleElement == null || parentRuleElement is RuleSetDefBase)
				return false;

			return IsInsideLanguageRule(parentRuleElement);
		}

		#endregion
	}

	#endregion
}
