#region Using Directives

using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services.Protocols;

#endregion

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Represents a ForEach loop.
	/// </summary>
	internal class ForEachActionInfo : ActionInfo, IForEachActionInfo, ILogicalContainerInfo
	{
		public static readonly Guid InfoFunctionId = new Guid("BA260CBC-6A7F-4845-B1AD-6B7D1768BBC0");

		#region Constructors

		protected override void Initialize()
		{
			base.Initialize();
		}

		#endregion

		#region Info Support Methods

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, IteratorVariableEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SourceCollectionEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, MemberFilterEval);
		}

		#endregion

		#region IForEachActionInfo implementation

		IEvalInfo IForEachActionInfo.IteratorVariableEval => IteratorVariableEval;
		IEvalInfo IForEachActionInfo.SourceCollectionEval => SourceCollectionEval;
		IEvalInfo IForEachActionInfo.MemberFilterEval => MemberFilterEval;

		public string IteratorVariableExpression { get; set; }
		public string CollectionExpression { get; set; }
		public string FilterExpression { get; set; }

		/// <summary>
		/// True if the iterator variable needs to be declared.
		/// </summary>
		public bool DeclareIteratorVariable { get; set; }

		public EvalInfo IteratorVariableEval { get; set; }
		public EvalInfo SourceCollectionEval { get; set; }
		public EvalInfo MemberFilterEval { get; set; }
		#endregion

		#region Info Display Properties

		protected override string GetIconName()
			{ return "ForEach"; }

		#endregion

		#region ILogicalContainerInfo implementation

		// Delegate back to the owning ContainerInfo.
		public ContainerInfo ContainerInfo => ParentContainer;

		public T AddNewChild<T>(string logicGroupKey) where T : LogicInfo
		{
			return ParentContainer.Values.AddNew<T>(this, logicGroupKey);
		}

		/// <summary>
		/// ChildrenCanOwnDependencies defaults to false because it can run more than once.
		/// </summary>
		public bool ChildrenCanOwnDependencies => false;

		/// <summary>
		/// ChildrenCanRunInParallel defaults to false because it can run more than once.
		/// </summary>
		public bool ChildrenCanRunInParallel => false;

		/// <summary>
		/// Pass through to the parent container.
		/// </summary>
		public ExecutionModel DefaultChildExecutionModel => LogicalParentContainer.DefaultChildExecutionModel;

		/// <summary>
		/// Pass through the the parent container.
		/// </summary>
		public LogicDependencyRole DefaultChildLogicDependencyRole => LogicalParentContainer.DefaultChildLogicDependencyRole;

		/// <summary>
		/// Always return false because, because it can run more than once.
		/// </summary>
		public bool IncludeGroupKeyInChildrenFullName(string logicGroupKey) { return false; }

		public string GetRightHandElementId(ValueInfo forChildValueInfo)
		{
			// Delegates to the current RightHandElementId appended with a child delimiter plus the child name.
			return ((IExecutableInfo)this).RightHandElementId + '/' + forChildValueInfo.Name;
		}

		public IEnumerable<ILogicInfo> ChildLogic
		{
			get
			{
				// all of our logic is actually inside other containers
				return ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.Child);
			}
		}
		#endregion

		public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			// The check list guards against revisiting this info when name resolution cascades
			// through ancestors, so a cycle ends here with no names.
			if (checkList.FailedToAdd(InfoId))
				yield break;

			// our iterator variable needs to appear
			var variables = ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.IteratorVariable).ToArray();
			if (variables.Length > 0)
			{
				// Only the first iterator-variable entry is offered; the loader adds at most one,
				// and only when the variable is declared.
				if (matchingName == null || matchingName.Equals(variables[0].Name, StringComparison.Ordinal))
					yield return new ResolvableNamePath(variables[0]);
			}

			// only our immediate children can see our iterator variable
			foreach (LogicInfo logic in ChildLogic)
			{
				if (!string.IsNullOrEmpty(logic.Name))
				{
					// Unnamed children are skipped, since nothing can resolve to them by name.
					if(matchingName == null || matchingName == logic.Name)
						yield return new ResolvableNamePath(logic);
				}
			}

			// With localOnly set, lookup stops at this loop and the enclosing scopes are not
			// searched.
			if (!localOnly)
			{
				// doesn't stop the visibility, so cascades up to our ancestors
				foreach (var namePath in LogicalParentContainer.GetResolvableNames(checkList, false, matchingName))
					yield return namePath;
			}
		}

		#region Build Support Methods

		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);

			FunctionId = InfoFunctionId;

			var parent = EvalSchemaContext.NewFromSource(this);
			// Do we have any collection
			SourceCollectionEval = engine.BuildEvalInfoToCollectionWithErrorCheck(taskFrame, this, "Collection", parent, CollectionExpression);
			// Without a valid collection there is no member type, so the iterator variable, filter
			// and child logic are not built.
			if (SourceCollectionEval.HasAuthoringError)
				return;

			// build our iterator variable
			var collectionInfo = SourceCollectionEval.ResultDataType.ToCollectionInfo();
			ValueInfo variableValueInfo;
			// A declared variable takes its type from the collection member; an existing one must
			// already match that type.
			if (DeclareIteratorVariable)
			{
				// make sure the variable is behaving as a VariableInfo
				var variableInfo = (VariableInfo)ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.IteratorVariable).First();
				// The type must be assigned before BuildInfo so the variable builds with the
				// member type.
				variableInfo.DataType = collectionInfo.MemberDataType;
				engine.BuildInfo(taskFrame, variableInfo);
				IteratorVariableEval = engine.BuildEvalToValueInfo(variableInfo);

				variableValueInfo = variableInfo;
			}
			else
			{
				// build the expression normally with this as owner
				IteratorVariableEval = engine.BuildEvalInfo(taskFrame, this, IteratorVariableExpression);

				// make sure we got a ValueInfo for the iterator variable
				variableValueInfo = IteratorVariableEval.ResultContext.ToValueInfo();
				if (!IteratorVariableEval.ResultContext.IsValueInfo)
				{
					// we didn't get a value info so we can't set it
					engine.RecordAuthoringError(this, "IteratorVariable",
						AuthoringErrorMessages.Factory.ExpressionCouldNotBeResolvedToAnAssignableElement(IteratorVariableExpression));
				}
				else if (IteratorVariableEval.ResultDataType.IsCollection)
				{
					// the member is a collection
					engine.RecordAuthoringError(this, "IteratorVariable",
						AuthoringErrorMessages.Factory.ForEachIteratorVariableCannotBeACollection(IteratorVariableExpression));
				}
				else if (!IteratorVariableEval.ResultDataType.IsEntity)
				{
					engine.RecordAuthoringError(this, "IteratorVariable",
						AuthoringErrorMessages.Factory.ForEachExistingIteratorVariableMustBeEntityDataType(IteratorVariableExpression));
				}
				else if (IteratorVariableEval.ResultDataType.InfoId != collectionInfo.MemberDataType.InfoId)
				{
					engine.RecordAuthoringError(this, "IteratorVariable",
						AuthoringErrorMessages.Factory.ForEachIteratorVariableMustBeSameEntityDataTypeAsCollection(IteratorVariableExpression));
				}
				else
				{
					// Verify that the value info of the given iterator variable can be set.
					BuildErrorMessage existingIteratorMessage;
					if (!variableValueInfo.SupportsAuthoredValueAssignment(this, out existingIteratorMessage))
						engine.RecordAuthoringError(this, "IteratorVariable", existingIteratorMessage);
				}
			}

			// optionally build our filter
			if (FilterExpression != null)
			{
				// The filter is evaluated against each collection member, not against the action's
				// own context.
				var memberContext = parent.BeginInnerCollectionMemberContext(new CheckedEvalToCollection(SourceCollectionEval));
				MemberFilterEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Filter",
					() => engine.BuildEvalInfo(taskFrame, memberContext, FilterExpression));

				// The filter runs before the iterator variable is assigned, so it may not read
				// that variable.
				if (variableValueInfo != null && MemberFilterEval.GetValuesRead().Any(element => element.InfoId.Equals(variableValueInfo.InfoId)))
				{
					engine.RecordAuthoringError(this, "Filter", AuthoringErrorMessages.Factory.ForEachIteratorVariableCannotBeReferencedByFilter(FilterExpression));
				}
			}

			// last but not least, build our child logic
			foreach (LogicInfo child in ChildLogic)
				engine.BuildInfo(taskFrame, child);
		}
		#endregion

		#region GenerateTraceEvent

		public static readonly EvaluationDetailConfig[] TraceEvaluationConfigs =
		{
			new EvaluationDetailConfig(LogicInfoArgument.IteratorVariable, EvaluationDetailType.Evaluation, TraceLiterals.IteratorVariable),
			new EvaluationDetailConfig(LogicInfoArgument.SourceCollection, EvaluationDetailType.Evaluation, TraceLiterals.Collection)
		};

		/// <summary>
		/// The trace event records evaluation details for the iterator variable and the collection
		/// only; the filter is not traced.
		/// </summary>
		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver,
			Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			var foreachTraceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ForEachAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId);
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(foreachTraceEvent, frame, infoResolver, languageRuleDefId, true, true, TraceEvaluationConfigs);
		}

		#endregion

		private static class LogicGroupKeys
		{
			public const string Child = "Child";
			public const string IteratorVariable = "IteratorVariable";
		}

		public static class TraceLiterals
		{
			public const string IteratorVariable = "Iterator Variable";
			public const string Collection = "Collection";
		}
        #region ForEachActionDefLoader

        public static class ForEachActionDefLoader
		{
			public static void LoadForEachActionDef(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, ForEachActionDef forEachActionDef)
			{
				// preconditions - missing required form inputs should be prevented already by authoring tool
				var precondition = true;
				var errorCheckers = loadContext.InfoLoadEngine.AuthoringErrorCheckers;
				// Every check runs even after one fails, so all authoring errors are reported
				// together before returning.
				if (!errorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, forEachActionDef))
					precondition = false;

				if (string.IsNullOrWhiteSpace(forEachActionDef.Collection.FormulaText))
				{
					loadContext.InfoLoadEngine.RecordAuthoringError(forEachActionDef, "Collection", AuthoringErrorMessages.Factory.TargetCollectionIsRequired());
					precondition = false;
				}

				// if not declared, the existing iterator var is required
				if (forEachActionDef.DeclaredIteratorVariable == null)
				{
					if (string.IsNullOrWhiteSpace(forEachActionDef.ExistingIteratorVariable.FormulaText))
					{
						loadContext.InfoLoadEngine.RecordAuthoringError(forEachActionDef, "ExistingIteratorVariable", AuthoringErrorMessages.Factory.ForEachExistingIteratorVariableIsRequired());
						precondition = false;
					}
				}
				// if declared, the new var must have a name
				else if (string.IsNullOrWhiteSpace(forEachActionDef.DeclaredIteratorVariable.Name))
				{
					// This error is filed under the "Collection" property, not under the declared
					// variable.
					loadContext.InfoLoadEngine.RecordAuthoringError(forEachActionDef, "Collection", AuthoringErrorMessages.Factory.ForEachDeclaredVariableNameRequired());
					precondition = false;
				}

				// at this point, the def can't be unbuildable because of ui problems
				if (!precondition)
					return;

				var forEachAction = loadContext.AddChildInfo<ForEachActionInfo>(forEachActionDef);
				forEachAction.DeclareIteratorVariable = forEachActionDef.DeclaredIteratorVariable != null;
				// When declared, the expression is just the new variable's name; otherwise it is
				// the formula of the existing variable.
				forEachAction.IteratorVariableExpression = forEachActionDef.DeclaredIteratorVariable == null ? forEachActionDef.ExistingIteratorVariable.BuildFormattedRuleFormula() : forEachActionDef.DeclaredIteratorVariable.Name;
				forEachAction.CollectionExpression = forEachActionDef.Collection.BuildFormattedRuleFormula();
				// A blank filter leaves FilterExpression null, which Build treats as no filter.
				if (!string.IsNullOrWhiteSpace(forEachActionDef.Filter.FormulaText))
					forEachAction.FilterExpression = forEachActionDef.Filter.BuildFormattedRuleFormula();

				// if there is a declared iterator variable, we need its VariableInfo
				if (forEachActionDef.DeclaredIteratorVariable != null)
				{
					var iteratorVariable = loadContext.ForChildLogicContainer(forEachAction, LogicGroupKeys.IteratorVariable).AddChildInfo<VariableInfo>(forEachActionDef.DeclaredIteratorVariable);
					iteratorVariable.Name = forEachActionDef.DeclaredIteratorVariable.Name;
					iteratorVariable.IsVisibleToAuthor = true;
					iteratorVariable.ActivationSetting = ActivationSetting.AlwaysActive;

					// because the iterator variable's name can collide with an Info Name - aka VariableInfo - we need to store it in the transient collection
					loadContext.RuleSetInfo.TransientChildContainers.Add(iteratorVariable);
				}

				// load child logic
                var childLoadContext = loadContext.ForChildLogicContainer(forEachAction, LogicGroupKeys.Child);
                LogicDefLoader.Load_ChildLogic(currentTaskFrame, childLoadContext, forEachActionDef.RuleElements.GetActiveRuleElements(loadContext.InfoLoadEngine));

                // Names are repaired after the child logic is loaded so the children are included.
                if (loadContext.AutoRepairElementNameProblems)
					loadContext.RepairBadElementNames(loadContext.InfoLoadEngine.BuildEngine, forEachAction);
			}
		}

		#endregion    
    }
}
