/*
 * Holds the repository info for a rule set and the loader that builds it from a definition.
 * RuleSetDefLoader adds a RuleSetInfo under a parent container, sets its activation, and derives
 * its ring number, execution model and dependency role from the fire and run modes before loading
 * parameters and child logic into the "Child" group. Children are stored in the parent container's
 * value store, keyed by this ruleset and a group key, not inside the info itself. Three collection
 * classes each keep a cached read-only view that every change drops and each change also raises a
 * HasMembers flag on the ruleset. During Build the children are built first, then default-value
 * initializers are added for the variables below the ruleset.
 */
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyRuleSetInfoParametersCollection : ReadOnlyInfoCollection<IRuleSetParameterInfo>, IRuleSetInfoParametersCollection, IInfoCollection<IRuleSetParameterInfo>, IEnumerable<IRuleSetParameterInfo>, IEnumerable
	{
		internal ReadOnlyRuleSetInfoParametersCollection(List<IRuleSetParameterInfo> inner)
			: base(inner)
		{
		}
	}

	internal class RuleSetInfoParametersCollection : InfoCollection<RuleSetParameterInfo, IRuleSetParameterInfo>
	{
		/// <summary>
		/// Cached read-only view; null means the next ReadOnly read rebuilds it from the current
		/// list.
		/// </summary>
		private ReadOnlyRuleSetInfoParametersCollection _readOnlyCopy;

		public RuleSetInfo RuleSetInfo { get; private set; }

		public RuleSetInfoParametersCollection(RuleSetInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			RuleSetInfo = parentInfo;
		}

		public ReadOnlyRuleSetInfoParametersCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyRuleSetInfoParametersCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		/// <summary>
		/// Every change, removals included, sets the ruleset flag to true and drops the cached
		/// view, so the next ReadOnly read reflects the change; nothing here sets the flag back to
		/// false.
		/// </summary>
		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			RuleSetInfo.Parameters_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class ReadOnlyRuleSetInfoInitializeVariablesEvalsCollection : ReadOnlyInfoCollection<IEvalInfo>, IRuleSetInfoInitializeVariablesEvalsCollection, IInfoCollection<IEvalInfo>, IEnumerable<IEvalInfo>, IEnumerable
	{
		internal ReadOnlyRuleSetInfoInitializeVariablesEvalsCollection(List<IEvalInfo> inner)
			: base(inner)
		{
		}
	}

	internal class RuleSetInfoInitializeVariablesEvalsCollection : InfoCollection<EvalInfo, IEvalInfo>
	{
		private ReadOnlyRuleSetInfoInitializeVariablesEvalsCollection _readOnlyCopy;

		public RuleSetInfo RuleSetInfo { get; private set; }

		public RuleSetInfoInitializeVariablesEvalsCollection(RuleSetInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			RuleSetInfo = parentInfo;
		}

		public ReadOnlyRuleSetInfoInitializeVariablesEvalsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyRuleSetInfoInitializeVariablesEvalsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			// Same pattern as the parameters collection, applied to the variable-initialization
			// evals.
			RuleSetInfo.InitializeVariablesEvals_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class ReadOnlyRuleSetInfoTransientChildContainersCollection : ReadOnlyInfoCollection<ILogicInfo>, IRuleSetInfoTransientChildContainersCollection, IInfoCollection<ILogicInfo>, IEnumerable<ILogicInfo>, IEnumerable
	{
		internal ReadOnlyRuleSetInfoTransientChildContainersCollection(List<ILogicInfo> inner)
			: base(inner)
		{
		}
	}

	internal class RuleSetInfoTransientChildContainersCollection : InfoCollection<LogicInfo, ILogicInfo>
	{
		private ReadOnlyRuleSetInfoTransientChildContainersCollection _readOnlyCopy;

		public RuleSetInfo RuleSetInfo { get; private set; }

		public RuleSetInfoTransientChildContainersCollection(RuleSetInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			RuleSetInfo = parentInfo;
		}

		public ReadOnlyRuleSetInfoTransientChildContainersCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyRuleSetInfoTransientChildContainersCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			// Same pattern again, for the transient child containers.
			RuleSetInfo.TransientChildContainers_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class RuleSetInfo : LogicInfo, IRuleSetInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo, ILogicalContainerInfo, ISchemaContext, ILogicElementsContainerInfo
	{
		/// <summary>
		/// Matches the literal "Child" used for the load context and for the ChildLogic lookup.
		/// </summary>
		public static class LogicGroupKeys
		{
			public const string Child = "Child";
		}

		public static class RuleSetDefLoader
		{
			public static void Load_ContainerRulesetDef(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, ILogicalContainerInfo parentLogicInfo, RuleSetDef ruleSetDef)
			{
				// The ruleset is loaded only if its active rule elements pass the invalid and
				// duplicate children check; if the check fails, nothing is added to the parent.
				if (engine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(ruleSetDef.Rules.GetActiveRuleElements(engine)))
				{
					// Explicit fire mode is allowed only with SequentialRunOnce; any other pairing
					// throws before an info is created.
					if (ruleSetDef.FireMode == RuleSetFireMode.Explicit && ruleSetDef.RunMode != RuleSetRunMode.SequentialRunOnce)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedRulesetRunModeFireModeCombination(ruleSetDef.FireMode.ToString(), ruleSetDef.RunMode.ToString()));
					}
					RuleSetInfo ruleSetInfo = parentLogicInfo.AddNewChild<RuleSetInfo>("Logic");
					ruleSetInfo.IsIndependent = false;
					ruleSetInfo.IsDecisionStartRuleSet = ruleSetDef.IsDecisionStartRuleSet;
					if (ruleSetDef is RuleFlowDef)
					{
						ruleSetInfo.IsFromRuleFlow = true;
					}
					ruleSetInfo.DataType = engine.DataTypes.Boolean;
					ruleSetInfo.AuthoringElementPath = ruleSetDef.AuthoringElementPath;
					// An independent or explicitly fired ruleset is always ActiveByDefault; an
					// auto-fired contained ruleset follows DefaultActivation, so a false value
					// gives InActiveByDefault.
					ruleSetInfo.ActivationSetting = ((!ruleSetDef.IsIndependent && ruleSetDef.FireMode != RuleSetFireMode.Explicit) ? (ruleSetDef.DefaultActivation ? ActivationSetting.ActiveByDefault : ActivationSetting.InActiveByDefault) : ActivationSetting.ActiveByDefault);
					ruleSetInfo.IsVisibleToAuthor = true;
					engine.CreateSourceDefInfo(ruleSetDef, ruleSetInfo);
					ruleSetInfo.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, engine, ruleSetDef);
					ruleSetInfo.Name = ruleSetDef.Name;
					ruleSetInfo.Vocabulary = VocabularyInfo.VocabularyLoader.Load_ExpressionTemplateVocabulary(engine, ruleSetInfo.FullName, ruleSetDef);
					Load_RuleSetDefContents(currentTaskFrame, engine, ruleSetInfo, ruleSetDef);
				}
			}

			/// <summary>
			/// Independent ruleset: always named "Rules" and active by default, with no fire and
			/// run mode pairing check, no vocabulary and no decision-start flag.
			/// </summary>
			public static void Load_IndependentRulesetDefContents(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, ILogicalContainerInfo parentLogicInfo, RuleSetDef ruleSetDef)
			{
				if (engine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(ruleSetDef.Rules.GetActiveRuleElements(engine)))
				{
					RuleSetInfo ruleSetInfo = parentLogicInfo.AddNewChild<RuleSetInfo>("Logic");
					if (ruleSetDef is RuleFlowDef)
					{
						ruleSetInfo.IsFromRuleFlow = true;
					}
					ruleSetInfo.IsIndependent = true;
					ruleSetInfo.IsVisibleToAuthor = true;
					ruleSetInfo.DataType = engine.DataTypes.Boolean;
					ruleSetInfo.AuthoringElementPath = ruleSetDef.AuthoringElementPath;
					ruleSetInfo.ActivationSetting = ActivationSetting.ActiveByDefault;
					ruleSetInfo.Name = "Rules";
					engine.CreateSourceDefInfo(ruleSetDef, ruleSetInfo);
					ruleSetInfo.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, engine, ruleSetDef);
					Load_RuleSetDefContents(currentTaskFrame, engine, ruleSetInfo, ruleSetDef);
				}
			}

			private static void Load_RuleSetDefContents(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, RuleSetInfo ruleSetInfo, RuleSetDef ruleSetDef)
			{
				// The children of this context go into this ruleset's "Child" group, which is the
				// group ChildLogic reads.
				LogicDefLoadContext logicDefLoadContext = LogicDefLoadContext.New(engine, ruleSetInfo, ruleSetInfo, "Child");
				// Any fire mode whose underlying value isn't zero forces SequentialRunOnce
				// whatever RunMode says; only the zero fire mode uses RunMode.
				RuleSetRunMode ruleSetRunMode = ((ruleSetDef.FireMode != 0) ? RuleSetRunMode.SequentialRunOnce : ruleSetDef.RunMode);
				switch (ruleSetRunMode)
				{
				// Optimized and Sequential both use ring 2 and the Infinite model; only the
				// dependency role differs.
				case RuleSetRunMode.Optimized:
					ruleSetInfo.LogicDependencyRole = LogicDependencyRole.OptimizedOwner;
					ruleSetInfo.RingNumber = 2;
					logicDefLoadContext.SetRingNumber(2, out logicDefLoadContext);
					ruleSetInfo.ExecutionModel = ExecutionModel.Infinite;
					break;
				case RuleSetRunMode.Sequential:
					ruleSetInfo.RingNumber = 2;
					ruleSetInfo.LogicDependencyRole = LogicDependencyRole.SequenceOwner;
					logicDefLoadContext.SetRingNumber(2, out logicDefLoadContext);
					ruleSetInfo.ExecutionModel = ExecutionModel.Infinite;
					break;
				// Explicit firing gives ring 3 and the Explicit model; auto firing gives ring 4,
				// the Finite model and at most one run, which is the combination
				// IsAutoProceduralRuleSet detects.
				case RuleSetRunMode.SequentialRunOnce:
				{
					ruleSetInfo.LogicDependencyRole = LogicDependencyRole.None;
					if (ruleSetDef.FireMode == RuleSetFireMode.Explicit)
					{
						ruleSetInfo.ExecutionModel = ExecutionModel.Explicit;
						ruleSetInfo.RingNumber = 3;
					}
					else
					{
						ruleSetInfo.RingNumber = 4;
						ruleSetInfo.ExecutionModel = ExecutionModel.Finite;
						ruleSetInfo.MaxExecutionCount = 1;
					}
					// Set after the branch so the children inherit whichever ring was chosen.
					logicDefLoadContext.SetRingNumber(ruleSetInfo.RingNumber, out logicDefLoadContext);
					// One clear-agenda behavior for this ring, using the NoContainers mode, serves
					// both before and after execution.
					ClearAgendaBehaviorInfo clearAgendaBehavior = engine.BuildEngine.GetClearAgendaAction(ruleSetInfo.RingNumber, AgendaClearMode.NoContainers);
					ruleSetInfo.PostExecuteAgendaBehavior = clearAgendaBehavior;
					ruleSetInfo.PreExecuteAgendaBehavior = clearAgendaBehavior;
					// Only the run-once case tells children to clear the agenda after they
					// execute.
					logicDefLoadContext.SetClearAgendaAfterExecute(value: true, out logicDefLoadContext);
					break;
				}
				// Any run mode not handled above is reported as an unsupported combination.
				default:
					throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedRulesetRunModeFireModeCombination(ruleSetDef.FireMode.ToString(), ruleSetDef.RunMode.ToString()));
				}
				ruleSetInfo._isExplicit = ruleSetDef.FireMode == RuleSetFireMode.Explicit;
				// Parameters are loaded before the child logic, both through the same context and
				// so into the same ring.
				RuleSetParameterInfo.RuleSetParameterDefLoader.LoadRuleSetParametersDefs(logicDefLoadContext, ruleSetInfo, ruleSetDef);
				LogicDefLoader.Load_ChildLogic(currentTaskFrame, logicDefLoadContext, ruleSetDef.Rules.GetActiveRuleElements(engine));
			}
		}

		private RuleSetInfoParametersCollection _parameters;

		private RuleSetInfoInitializeVariablesEvalsCollection _initializeVariablesEvals;

		private RuleSetInfoTransientChildContainersCollection _transientChildContainers;

		private bool _isExplicit;

		private ICategoryInfo[] _categories;

		/// <summary>
		/// Filled on the first read of ChildLogicElements_ExcludingParameters and then kept;
		/// nothing in this class clears it.
		/// </summary>
		private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

		public bool IsDecisionStartRuleSet { get; set; }

		public bool IsIndependent { get; set; }

		public RuleSetInfoParametersCollection Parameters => _parameters;

		public bool Parameters_HasMembers { get; set; }

		public VocabularyInfo Vocabulary { get; set; }

		public RuleSetInfoInitializeVariablesEvalsCollection InitializeVariablesEvals => _initializeVariablesEvals;

		public bool InitializeVariablesEvals_HasMembers { get; set; }

		public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }

		public string AuthoringElementPath { get; set; }

		public bool IsFromConstraint { get; set; }

		public bool IsFromRuleFlow { get; set; }

		public RuleSetInfoTransientChildContainersCollection TransientChildContainers => _transientChildContainers;

		public bool TransientChildContainers_HasMembers { get; set; }

		/// <summary>
		/// The three collections are null until this runs.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			_parameters = new RuleSetInfoParametersCollection(this);
			_initializeVariablesEvals = new RuleSetInfoInitializeVariablesEvalsCollection(this);
			_transientChildContainers = new RuleSetInfoTransientChildContainersCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		protected override string GetIconName()
		{
			if (IsFromRuleFlow)
			{
				return "RuleFlow";
			}
			return "RuleSet";
		}

		/// <summary>
		/// True for ring 4 with a Finite or Infinite model; the loader only produces ring 4 with
		/// Finite, for an auto run-once ruleset. An explicit run-once ruleset sits in ring 3 and
		/// gives false.
		/// </summary>
		public bool IsAutoProceduralRuleSet
		{
			get
			{
				if (RingNumber == 4)
				{
					if (ExecutionModel == ExecutionModel.Finite)
					{
						return true;
					}
					if (ExecutionModel == ExecutionModel.Infinite)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Hidden from detail stats when it is for default values (via ShowInExecutionLog) or comes
		/// from a constraint.
		/// </summary>
		public override bool ShowAsElementInDetailStats => ShowInExecutionLog && !IsFromConstraint && !IsForDefaultValues;

		IRuleSetInfoParametersCollection IRuleSetInfo.Parameters => Parameters.ReadOnly;

		IRuleSetInfoInitializeVariablesEvalsCollection IRuleSetInfo.InitializeVariablesEvals => InitializeVariablesEvals.ReadOnly;

		IRuleSetInfoTransientChildContainersCollection IRuleSetInfo.TransientChildContainers => TransientChildContainers.ReadOnly;

		/// <summary>
		/// Appends the child's name to this ruleset's right-hand id: an id "R" and a child named
		/// "Age" give "R/Age".
		/// </summary>
		string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
		{
			return $"{((IExecutableInfo)this).RightHandElementId}/{forChildValueInfo.Name}";
		}

		protected override VocabularyInfo GetContextualVocabulary()
		{
			return Vocabulary;
		}

		/// <summary>
		/// Group keys never appear in the full names of children.
		/// </summary>
		bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
		{
			return false;
		}

		/// <summary>
		/// The Parameters item appears only when there is at least one parameter; the Children item
		/// always appears.
		/// </summary>
		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			if (Parameters.Count > 0)
			{
				yield return new LogicDebugItem("Parameters", Parameters);
			}
			yield return new LogicDebugItem("Children", ChildLogic);
		}

		/// <summary>
		/// Recursive walk: it yields this container's direct variables first, then descends into
		/// each nested container in turn. The children are copied to an array once, so both passes
		/// see the same list.
		/// </summary>
		public static IEnumerable<VariableInfo> GetAllVariablesUnderLogicalContainer(ILogicalContainerInfo logicalContainer)
		{
			LogicInfo[] allChildren = logicalContainer.ContainerInfo.Values.GetChildLogicFor(logicalContainer, null).ToArray();
			foreach (VariableInfo variable in from info in allChildren
				where info is VariableInfo
				select (VariableInfo)info)
			{
				yield return variable;
			}
			foreach (ILogicalContainerInfo container in from info in allChildren
				where info is ILogicalContainerInfo
				select (ILogicalContainerInfo)info)
			{
				foreach (VariableInfo nestedVariable in GetAllVariablesUnderLogicalContainer(container))
				{
					yield return nestedVariable;
				}
			}
		}

		ContainerInfo ILogicalContainerInfo.ContainerInfo => ParentContainer;

		/// <summary>
		/// Only an optimized owner passes its own execution model down; under any other role,
		/// children default to Explicit.
		/// </summary>
		ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel
		{
			get
			{
				if (base.LogicDependencyRole == LogicDependencyRole.OptimizedOwner)
				{
					return ExecutionModel;
				}
				return ExecutionModel.Explicit;
			}
		}

		/// <summary>
		/// A sequence owner makes its children SequenceChild; optimized and none roles pass through
		/// unchanged, and an unknown role throws.
		/// </summary>
		LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole
		{
			get
			{
				switch (base.LogicDependencyRole)
				{
				case LogicDependencyRole.OptimizedOwner:
					return LogicDependencyRole.OptimizedOwner;
				case LogicDependencyRole.SequenceOwner:
					return LogicDependencyRole.SequenceChild;
				case LogicDependencyRole.None:
					return LogicDependencyRole.None;
				default:
					throw new System.Exception("Invalid ruleset execution model");
				}
			}
		}

		public bool ChildrenCanOwnDependencies => base.LogicDependencyRole.GetChildrenCanOwnDependencies();

		public bool ChildrenCanRunInParallel => base.LogicDependencyRole.GetChildrenCanRunInParallel();

		/// <summary>
		/// An explicit ruleset takes sequence 0 and uses no number, so its first child starts at
		/// nextSequence itself; for example, with 5 the ruleset gets 0 and the first child starts
		/// at 5. Otherwise the number returned by the base call is passed on through each child in
		/// turn.
		/// </summary>
		public override int SetLogicIntraRingSequence(int nextSequence)
		{
			int num = nextSequence;
			if (base.ExecutionModel == ExecutionModel.Explicit)
			{
				base.SetLogicIntraRingSequence(0);
			}
			else
			{
				num = base.SetLogicIntraRingSequence(nextSequence);
			}
			foreach (LogicInfo childLogic in ChildLogic)
			{
				num = childLogic.SetLogicIntraRingSequence(num);
			}
			return num;
		}

		public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			// An info already in checkList ends the search here, which stops endless walks through
			// containers that lead back to each other.
			if (checkList.FailedToAdd(base.InfoId))
			{
				yield break;
			}
			foreach (LogicInfo childLogic in ChildLogic)
			{
				// Unnamed children are skipped; a null matchingName matches every named child.
				if (!string.IsNullOrEmpty(childLogic.Name) && (matchingName == null || matchingName == childLogic.Name))
				{
					yield return new ResolvableNamePath(childLogic);
				}
			}
			if (localOnly)
			{
				yield break;
			}
			// Non-local searches go on to the logical parent with the same checkList, so already
			// visited containers are skipped there too.
			foreach (ResolvableNamePath value in LogicalParentContainer.GetResolvableNames(checkList, localOnly: false, matchingName))
			{
				yield return value;
			}
		}

		public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
		{
			// A ruleset's own version-date override takes precedence over the inherited formulas.
			if (OverriddenVersionDateExpressions != null)
			{
				return OverriddenVersionDateExpressions;
			}
			return base.GetVersionSelectionFormulas(engine);
		}

		/// <summary>
		/// Read from the parent container's value store each time it is enumerated, so it reflects
		/// later additions.
		/// </summary>
		public IEnumerable<LogicInfo> ChildLogic => ParentContainer.Values.GetChildLogicFor(this, "Child");

		IEnumerable<ILogicInfo> IRuleSetInfo.ChildLogic => ChildLogic.Cast<ILogicInfo>();

		T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
		{
			// Loaders call this on the parent with the "Logic" group key.
			return ParentContainer.Values.AddNew<T>(this, logicGroupKey);
		}

		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			// The base build runs first, then the version-date formulas are checked; the function
			// id and data type are set after the check.
			base.Build(engine, taskFrame);
			engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), this, OverriddenVersionDateExpressions);
			base.FunctionId = FunctionIds.RuleSetFunction;
			DataType = engine.DataTypes.Boolean;
			// The loop runs over a ToList snapshot, so changes to the value store while children
			// build don't disturb it.
			foreach (LogicInfo item in ChildLogic.ToList())
			{
				engine.BuildInfo(taskFrame, item);
			}
			// Runs after all children are built; only variables that ask for a default at ruleset
			// initialization get an initializer.
			foreach (VariableInfo variable in GetAllVariablesUnderLogicalContainer(this))
			{
				if (!variable.AssignDefaultWhenInitializingRuleset)
				{
					continue;
				}
				// A failing default expression is recorded as an authoring error on the variable
				// under "Default", and the loop goes on with the remaining variables.
				try
				{
					// The default expression is built once per variable; a container it creates is
					// flagged as new on the dependency scope.
					EvalInfo assignEval = engine.BuildEvalInfoForDefaultValue(taskFrame, EvalSchemaContext.NewFromSource(this), variable.DataType, variable.DefaultValueSourceExpression, true);
					SetValueEvalInfo setValueEval = engine.BuildEvalForSetValue(engine.BuildEvalToValueInfo(variable), assignEval, true);
					InitializeVariablesEvals.Add(setValueEval);
				}
				catch (BuildException ex)
				{
					engine.RecordAuthoringError(variable, "Default", ex);
				}
			}
		}

		public override bool SupportsAuthoredValueAccess(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
		{
			// Authored value access is always allowed, so there is never a reason to report.
			reasonForNotSupporting = null;
			return true;
		}

		public bool IsForDefaultValues { get; set; }

		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, System.Guid languageRuleDefId, System.Guid legacyDecisionTableDefId)
		{
			TraceActivityType logicalStartActivity;
			// Explicit gives the independent or single-pass explicit activity, and Finite gives
			// the auto single-pass activity. Every other model becomes optimized or sequential
			// according to the dependency role.
			switch (base.ExecutionModel)
			{
				case ExecutionModel.Explicit:
					logicalStartActivity = (IsIndependent ? TraceActivityType.ApplyIndependentRuleSet : TraceActivityType.ApplyExplicitSinglePassRuleSet);
					break;
				case ExecutionModel.Finite:
					logicalStartActivity = TraceActivityType.ApplyAutoSinglePassRuleSet;
					break;
				default:
					// A constraint ruleset with a non-explicit, non-finite model emits no event of
					// its own and only passes its frame through.
					if (IsFromConstraint)
					{
						yield return TraceEventFrameSet.Passthrough(frame);
						yield break;
					}
					logicalStartActivity = ((base.LogicDependencyRole == LogicDependencyRole.OptimizedOwner) ? TraceActivityType.ApplyAutoOptimizedRuleSet : TraceActivityType.ApplyAutoSequentialRuleSet);
					break;
			}

			// Otherwise one event is emitted, together with the frame's non-passthrough children.
			yield return new TraceEventFrameSet(infoResolver.CreateTraceEvent(parentEventId, frame, logicalStartActivity, null, null, false, languageRuleDefId, legacyDecisionTableDefId), frame.GetNonPassthroughChildFrames());
		}

		public override bool ShowInExecutionLog
		{
			get
			{
				// Rulesets that exist for default values never appear in the execution log.
				return !IsForDefaultValues;
			}
		}

		public override bool IsRuleSet => true;

		bool IRuleSetInfo.IsExplicit => _isExplicit;

		public IEnumerable<ICategoryInfo> Categories
		{
			get
			{
				if (_categories == null)
				{
					// Built on first read from the rule application's categories whose members
					// include this InfoId, with duplicates removed, and then cached.
					_categories = (from cat in ((IDataTypeInfo)ParentContainer).RuleApplicationInfo.Categories
					               where cat.Members.Any((IInfo member) => member.InfoId == InfoId)
					               select cat).Distinct().ToArray();
				}
				return _categories;
			}
		}

		IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters
		{
			get
			{
				if (_cachedChildLogicElements_ExcludingParameters == null)
				{
					// Drops null entries and parameter infos from the children.
					_cachedChildLogicElements_ExcludingParameters = ChildLogic.Where((LogicInfo l) => l != null && !(l is IRuleSetParameterInfo)).ToArray();
				}
				return _cachedChildLogicElements_ExcludingParameters;
			}
		}

		IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements()
		{
			return ParentContainer.Values.GetChildElementsUnder(this);
		}
	}

	internal class ReadOnlyRuleApplicationInfoDataTypesCollection : ReadOnlyInfoCollection<IDataTypeInfo>, IRuleApplicationInfoDataTypesCollection, IInfoCollection<IDataTypeInfo>, IEnumerable<IDataTypeInfo>, IEnumerable
	{
		internal ReadOnlyRuleApplicationInfoDataTypesCollection(List<IDataTypeInfo> inner)
			: base(inner)
		{
		}
	}
}
