/*
 * Holds the boolean variable that an optimized exclusive rule assigns, along with the condition
 * rules and default rules that decide its value. Two collection classes keep the conditions and
 * the default rules. Each one hands out a cached read-only view that is dropped after any change,
 * and each marks its owner as having members. The variable records every condition branch and
 * default rule as its children in the usage table. It resolves names among its named conditions
 * first, then its default rules, then its logical parent. It opens a rule-evaluation trace frame
 * and rejects adding children through the container interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
	internal class ReadOnlyOptimizedExclusiveRuleValueInfoConditionsCollection : ReadOnlyInfoCollection<IOptimizedRuleInfo>, IOptimizedExclusiveRuleValueInfoConditionsCollection
	{
		internal ReadOnlyOptimizedExclusiveRuleValueInfoConditionsCollection(System.Collections.Generic.List<IOptimizedRuleInfo> inner)
			: base(inner)
		{
		}
	}

	internal class OptimizedExclusiveRuleValueInfoConditionsCollection : InfoCollection<OptimizedRuleInfo, IOptimizedRuleInfo>
	{
		private IxbeLix.Repository.Infos.ReadOnlyOptimizedExclusiveRuleValueInfoConditionsCollection _readOnlyCopy;

		public OptimizedExclusiveRuleValueInfo OptimizedExclusiveRuleValueInfo { get; private set; }

		public OptimizedExclusiveRuleValueInfoConditionsCollection(OptimizedExclusiveRuleValueInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			this.OptimizedExclusiveRuleValueInfo = parentInfo;
		}

		public ReadOnlyOptimizedExclusiveRuleValueInfoConditionsCollection ReadOnly
		{
			get
			{
				// The view is built from the current list on the first read and reused until the
				// next change clears it.
				if (this._readOnlyCopy == null)
				{
					this._readOnlyCopy = new ReadOnlyOptimizedExclusiveRuleValueInfoConditionsCollection(this.ToReadOnlyList());
				}
				return this._readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			// Every change, including a removal, sets the flag to true; nothing in this class sets
			// it back to false.
			this.OptimizedExclusiveRuleValueInfo.Conditions_HasMembers = true;
			this._readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class ReadOnlyOptimizedExclusiveRuleValueInfoDefaultRulesCollection : ReadOnlyInfoCollection<ILogicInfo>, IOptimizedExclusiveRuleValueInfoDefaultRulesCollection
	{
		internal ReadOnlyOptimizedExclusiveRuleValueInfoDefaultRulesCollection(System.Collections.Generic.List<ILogicInfo> inner)
			: base(inner)
		{
		}
	}

	internal class OptimizedExclusiveRuleValueInfoDefaultRulesCollection : InfoCollection<LogicInfo, ILogicInfo>
	{
		private IxbeLix.Repository.Infos.ReadOnlyOptimizedExclusiveRuleValueInfoDefaultRulesCollection _readOnlyCopy;

		public OptimizedExclusiveRuleValueInfo OptimizedExclusiveRuleValueInfo { get; private set; }

		public OptimizedExclusiveRuleValueInfoDefaultRulesCollection(OptimizedExclusiveRuleValueInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			this.OptimizedExclusiveRuleValueInfo = parentInfo;
		}

		public ReadOnlyOptimizedExclusiveRuleValueInfoDefaultRulesCollection ReadOnly
		{
			get
			{
				if (this._readOnlyCopy == null)
				{
					this._readOnlyCopy = new ReadOnlyOptimizedExclusiveRuleValueInfoDefaultRulesCollection(this.ToReadOnlyList());
				}
				return this._readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			this.OptimizedExclusiveRuleValueInfo.DefaultRules_HasMembers = true;
			// As with the conditions, a change discards the cached view, so the next ReadOnly read
			// rebuilds it from the current list.
			this._readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
	
	internal class OptimizedExclusiveRuleValueInfo : VariableInfo, IOptimizedExclusiveRuleValueInfo, IVariableInfo, ILogicInfo, IValueInfo, IInfo, IxbeLix.Repository.Infos.Info, IExecutableInfo, ITraceEventInfo, ILogicalContainerInfo, ISchemaContext, ILogicElementsContainerInfo
	{
		private OptimizedExclusiveRuleValueInfoConditionsCollection _conditions;
		private OptimizedExclusiveRuleValueInfoDefaultRulesCollection _defaultRules;

		protected override void Initialize()
		{
			base.Initialize();
			// The collections are created here, so Conditions and DefaultRules are null until
			// Initialize has run.
			this._conditions = new OptimizedExclusiveRuleValueInfoConditionsCollection(this);
			this._defaultRules = new OptimizedExclusiveRuleValueInfoDefaultRulesCollection(this);
		}

		private void OnAppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			foreach (OptimizedRuleInfo conditionInfo in this.Conditions)
			{
				// ThenLogic holds the "true" assignment and ElseLogic holds the next condition or
				// the Otherwise container, so the whole chain is recorded as children of this
				// variable; Union skips an element that appears in both branches.
				foreach (LogicInfo childLogic in conditionInfo.ElseLogic.Union(conditionInfo.ThenLogic))
				{
					infoUsageTable.AddUsage(childLogic, InfoUsageType.ChildOf, this);
				}
			}
			foreach (LogicInfo child in this.DefaultRules)
			{
				infoUsageTable.AddUsage(child, InfoUsageType.ChildOf, this);
			}
		}

		 public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
	
			base.AppendInfoUsages(infoUsageTable);
			OnAppendInfoUsages(infoUsageTable);
		}
	
		IOptimizedExclusiveRuleValueInfoConditionsCollection IOptimizedExclusiveRuleValueInfo.Conditions
		{
			// Interface callers get the read-only views, not the mutable collections.
			get { return this.Conditions.ReadOnly; }
		}

		IOptimizedExclusiveOtherwiseRulesInfo IOptimizedExclusiveRuleValueInfo.Otherwise
		{
			get { return this.Otherwise; }
		}

		IOptimizedExclusiveRuleValueInfoDefaultRulesCollection IOptimizedExclusiveRuleValueInfo.DefaultRules
		{
			get { return this.DefaultRules.ReadOnly; }
		}

		public OptimizedExclusiveRuleValueInfoConditionsCollection Conditions
		{
			get { return this._conditions; }
		}

		public bool Conditions_HasMembers { get; set; }

		public OptimizedExclusiveOtherwiseRulesInfo Otherwise { get; set; }
		public OptimizedExclusiveRuleValueInfoDefaultRulesCollection DefaultRules
		{
			get { return this._defaultRules; }
		}

		public bool DefaultRules_HasMembers { get; set; }

		/// <summary>
		/// This is the guid of the definition's DefaultSubRulesRoot, which the loader sets once all
		/// conditions have loaded, even when no default rule is active.
		/// </summary>
		public Guid DefaultRulesSourceDefGuid { get; set; }
	
		protected override string GetIconName()
		{
			return IsLegacyDecisionTable ? ((IVisualDisplayInfo) AssociatedSourceDefInfo).TreeIconName : "IfThenElse";
		}

		protected override bool IsLegacyDecisionTable
		{
			get { return AssociatedSourceDefInfo is LegacyDecisionTableInfo; }
		}
	
		string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
		{
			// The logical parent container forms the id, so a child of this variable gets the id
			// the parent would give it.
			return LogicalParentContainer.GetRightHandElementId(forChildValueInfo);
		}

		public bool HasDefaultCondition
		{
			// True only when at least one default rule was recorded in DefaultRules; the existence
			// of an Otherwise container alone does not count.
			get { return this.DefaultRules.Count > 0; }
		}

		public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			if (checkList.FailedToAdd(this.InfoId)) { yield break; }  // Prevent infinite recursion

			// Conditions are yielded before default rules. Unnamed children are skipped, and a
			// non-null matchingName must equal the name exactly, so "A" matches only children
			// named "A".
			foreach (OptimizedRuleInfo child in this.Conditions)
			{
				if (string.IsNullOrEmpty(child.Name)) continue;
				if (matchingName != null && matchingName != child.Name) continue;
				yield return new ResolvableNamePath(child, null);
			}

			foreach (LogicInfo child in this.DefaultRules)
			{
				if (string.IsNullOrEmpty(child.Name)) continue;
				if (matchingName != null && matchingName != child.Name) continue;
				yield return new ResolvableNamePath(child, null);
			}

			// With localOnly, only this variable's own children are returned. Otherwise the search
			// continues in the logical parent with localOnly false, sharing checkList so that each
			// info is visited at most once.
			if (localOnly) { yield break; }

			foreach (var resultPath in LogicalParentContainer.GetResolvableNames(checkList, false, matchingName))
			{
				yield return resultPath;
			}
		}

		
		ContainerInfo ILogicalContainerInfo.ContainerInfo { get { return this.ParentContainer; } }
		bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey) { return true; }
		/// <summary>
		/// Children cannot be added through the container interface; every call throws
		/// NotSupportedException.
		/// </summary>
		T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey) { throw new NotSupportedException(); }

		/// <summary>
		/// Children of this container own no dependencies and do not run in parallel, and they get
		/// no default dependency role or execution model.
		/// </summary>
		bool ILogicalContainerInfo.ChildrenCanOwnDependencies { get { return false; } }
		bool ILogicalContainerInfo.ChildrenCanRunInParallel { get { return false; } }
		LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole { get { return LogicDependencyRole.None; } }
		ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel { get { return ExecutionModel.None; } }

		/// <summary>
		/// The event carries no name or script, is not blockable, and passes the language-rule and
		/// legacy decision table ids through unchanged.
		/// </summary>
		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{

			// Generate an event and open a frame for this rule equivalent (and the appended conditions).
			//
			yield return new TraceEventFrameSet(
				infoResolver.CreateTraceEvent(parentEventId,
				                              frame,
				                              TraceActivityType.EvaluateRule,
				                              null, // Name
				                              null, // Script
				                              false, // Is Blockable
				                              languageRuleDefId,
				                              legacyDecisionTableDefId));
		}

		IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters
		{
			// Always empty here; the owning OptimizedExclusiveRuleInfo builds its own list by
			// reading this variable's Conditions and Otherwise.
			get { return Enumerable.Empty<ILogicInfo>(); }
		}
		IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements()
		{
			// The child elements are the ones the parent container's Values report as lying under
			// this variable.
			return this.ParentContainer.Values.GetChildElementsUnder(this);
		}
	}
}
