/*
 * Turns an exclusive rule definition into an if/else-if chain that sets one boolean variable. The
 * loader adds an OptimizedExclusiveRuleInfo and creates a boolean OptimizedExclusiveRuleValueInfo
 * as the first element of its InnerLogic. Each active simple condition rule is then loaded with a
 * "true" assignment in its Then branch, and the next condition goes into its Else branch. Active
 * default sub-rules go into an Otherwise container in the last Else, which ends with a "false"
 * assignment. The rule opens no trace activity of its own, and its child-element list is read back
 * from that first value element.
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
	internal class OptimizedExclusiveRuleInfo : PassthruLogicContainerInfo, IOptimizedExclusiveRuleInfo, IPassthruLogicContainerInfo, ILogicInfo, IValueInfo, IInfo, IxbeLix.Repository.Infos.Info, IExecutableInfo, ITraceEventInfo, ILogicalContainerInfo, ISchemaContext, ILogicElementsContainerInfo
	{
		/// <summary>
		/// Built by ChildLogicElements_ExcludingParameters on the first read and reused on later
		/// reads.
		/// </summary>
		private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

		protected override void Initialize()
		{
			base.Initialize();

		}

		 public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
	
			base.AppendInfoUsages(infoUsageTable);
		}
	
		protected override string GetIconName()
		{
			// The icon comes from the associated legacy decision table's TreeIconName when there
			// is one; otherwise the fixed "IfThenElse" icon is used.
			return IsLegacyDecisionTable ? ((IVisualDisplayInfo) AssociatedSourceDefInfo).TreeIconName : "IfThenElse";
		}

		protected override bool IsLegacyDecisionTable
		{
			get { return AssociatedSourceDefInfo is LegacyDecisionTableInfo; }
		}
	
		public override bool ShowAsElementInDetailStats
		{
			// The rule is listed in detail statistics exactly when it is shown in the execution
			// log.
			get { return ShowInExecutionLog; }
		}
	
		string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
		{
			// Joins this rule's RightHandElementId and the child's name with a slash, so "R1" and
			// a child named "Total" give "R1/Total".
			return ((IExecutableInfo) this).RightHandElementId + '/' + forChildValueInfo.Name;
		}

		protected override void Build(IxbeLix.Repository.Infos.Builders.BuildEngine engine, BuildTaskFrame taskFrame)
		{
			// FunctionId is assigned before base.Build, so it is already set while the base build
			// runs.
			this.FunctionId = FunctionIds.OptimizedExclusiveRuleFunction;
			base.Build(engine, taskFrame);
		}

		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// The current frame for this rule is already opened by the system.  There is no need for a child activity to exist.
			yield return TraceEventFrameSet.Passthrough(frame);
		}

		IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters
		{
			get
			{
				if (this._cachedChildLogicElements_ExcludingParameters == null)
				{
					// Reads the value element the loader created first in InnerLogic; the explicit
					// cast throws if that element is of another type, and an empty InnerLogic
					// leaves the result empty.
					IOptimizedExclusiveRuleValueInfo exclusiveValue = (IOptimizedExclusiveRuleValueInfo) InnerLogic.FirstOrDefault();

					List<ILogicInfo> rules = new List<ILogicInfo>();
					if (exclusiveValue != null)
					{
						rules.AddRange(exclusiveValue.Conditions.Cast<ILogicInfo>());
						// Otherwise is null when the definition had no active default sub-rules;
						// the filter below drops it, along with rule-set parameters, leaving the
						// conditions in order followed by the Otherwise container when present.
						rules.Add(exclusiveValue.Otherwise);
					}

					_cachedChildLogicElements_ExcludingParameters = rules.Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray();
				}

				return _cachedChildLogicElements_ExcludingParameters;
			}
		}

		internal class OptimizedExclusiveRuleDefLoader
		{
			public static void Load_Optimized_ExclusiveRuleDef(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, ExclusiveRuleDef ruleDef)
			{
				// Without auto-repair, invalid or duplicate children in either the conditions or
				// the default sub-rules end the load before any info is added; with auto-repair,
				// these checks are skipped and names are repaired after loading.
				if (!loadContext.AutoRepairElementNameProblems)
				{
					if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(ruleDef.Conditions.GetActiveRuleElements(loadContext.InfoLoadEngine)))
					{
						return;
					}

					if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(ruleDef.DefaultSubRules.GetActiveRuleElements(loadContext.InfoLoadEngine)))
					{
						return;
					}
				}

				OptimizedExclusiveRuleInfo parentExclusiveRuleInfo = loadContext.AddChildInfo<OptimizedExclusiveRuleInfo>(ruleDef);

				parentExclusiveRuleInfo.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, loadContext.InfoLoadEngine, ruleDef);

				LogicDefLoadContext childLoadContext;

				// The child context targets the new rule's InnerLogic, so the value element
				// created next becomes the first inner element, which
				// ChildLogicElements_ExcludingParameters depends on.
				childLoadContext = loadContext.ForChildLogicContainer(parentExclusiveRuleInfo, nameof(parentExclusiveRuleInfo.InnerLogic));
				currentTaskFrame.InvokeWithErrorCheck(_load_Optimized_ExclusiveRuleDef, currentTaskFrame, childLoadContext, ruleDef, parentExclusiveRuleInfo);

				if (loadContext.AutoRepairElementNameProblems)
				{
					loadContext.RepairBadElementNames(loadContext.InfoLoadEngine.BuildEngine, parentExclusiveRuleInfo);
				}
			}

			private static void _load_Optimized_ExclusiveRuleDef(BuildTaskFrame currentTaskFrame,
																 LogicDefLoadContext loadContext,
																 ExclusiveRuleDef ruleDef,
																 OptimizedExclusiveRuleInfo parentExclusiveRuleInfo)
			{
				OptimizedExclusiveRuleValueInfo exValueInfo = CreateValueElementForOptimziedExclusiveRuleValue(loadContext, ruleDef);

				if (parentExclusiveRuleInfo.AssociatedSourceDefInfo != null)
					exValueInfo.AssociatedSourceDefInfo = parentExclusiveRuleInfo.AssociatedSourceDefInfo;

				// The context moves one level deeper for each condition: with conditions A and B,
				// A goes into InnerLogic, B into A's Else branch, and the default rules later into
				// B's Else branch.
				LogicDefLoadContext currentLoadContext = loadContext;

				// Load each condition rule
				foreach (SimpleRuleDef conditionRuleDef in ruleDef.Conditions.GetActiveRuleElements(loadContext.InfoLoadEngine).OfType<SimpleRuleDef>())
				{
					OptimizedRuleInfo newRuleInfo = null;
					using (BuildTaskFrame conditionFrame = currentTaskFrame.BeginFrame("Load", conditionRuleDef))
					{
						try
						{
							OptimizedRuleInfo.OptimizedRuleDefLoader.Load_Optimized_SimpleRuleDef(conditionFrame, currentLoadContext, conditionRuleDef, out newRuleInfo);
						}
						catch (Exception ex)
						{
							// The exception is reported through this condition's own frame rather
							// than rethrown, which leaves newRuleInfo null.
							conditionFrame.ProcessException(ex);
						}
					}

					// A condition that fails to load ends the whole load here, so later
					// conditions, the default rules and DefaultRulesSourceDefGuid are left unset.
					if (newRuleInfo == null)
						return;

					newRuleInfo.UnderExclusiveRule = exValueInfo;
					exValueInfo.Conditions.Add(newRuleInfo);

					AppendSetValueForOptimziedExclusiveRuleValue(currentLoadContext.ForChildLogicContainer(newRuleInfo, OptimizedRuleInfo.LogicGroupKeys.Then), exValueInfo, "true");
					currentLoadContext = currentLoadContext.ForChildLogicContainer(newRuleInfo, OptimizedRuleInfo.LogicGroupKeys.Else);
				}

				// Load the default rule of the xor
				List<RuleElementDef> activeDefaultSubRules = ruleDef.DefaultSubRules.GetActiveRuleElements(loadContext.InfoLoadEngine).ToList();

				// Keep track of the default sub rules
				exValueInfo.DefaultRulesSourceDefGuid = ruleDef.DefaultSubRulesRoot.Guid;

				// With no active default sub-rules, no Otherwise container and no "false"
				// assignment are created, so Otherwise stays null.
				if (activeDefaultSubRules.Count == 0)
					return;

				LoadDefaultSubRules(currentTaskFrame, ruleDef, currentLoadContext, exValueInfo, activeDefaultSubRules);
			}

			/// <summary>
			/// Puts the Otherwise container at the end of the chain, or directly in InnerLogic when
			/// no condition was loaded. It loads every active default sub-rule into it and then
			/// appends the "false" assignment.
			/// </summary>
			private static void LoadDefaultSubRules(BuildTaskFrame currentTaskFrame, ExclusiveRuleDef ruleDef, LogicDefLoadContext parentLoadContext, OptimizedExclusiveRuleValueInfo exValueInfo, IEnumerable<RuleElementDef> activeSubRules)
			{
				// Create the 'otherwise' value container that will hold all of the default rules
				exValueInfo.Otherwise = parentLoadContext.AddChildInfo<OptimizedExclusiveOtherwiseRulesInfo>();
				exValueInfo.Otherwise.Name = "Otherwise";
				parentLoadContext.InfoLoadEngine.CreateSourceDefInfo(ruleDef.DefaultSubRulesRoot, exValueInfo.Otherwise);

				exValueInfo.Otherwise.UnderExclusiveRule = exValueInfo;

				LogicDefLoadContext childLoadContext = parentLoadContext.ForChildLogicContainer(exValueInfo.Otherwise, "InnerLogic");

				foreach (RuleElementDef subRuleDef in activeSubRules)
				{
					using (BuildTaskFrame subRuleFrame = currentTaskFrame.BeginFrame("Load", subRuleDef))
					{
						subRuleFrame.InvokeWithErrorCheck(LogicDefLoader.LoadLogicElement, currentTaskFrame, childLoadContext, subRuleDef);
					}
				}

				// Keep track of the default rules.
				foreach (LogicInfo kid in childLoadContext.ChildLogic)
				{
					// Only children that carry a source definition guid are recorded as default
					// rules; the "false" assignment is appended after this loop, so it is never
					// one of them.
					if (kid.SourceDefGuid != Guid.Empty)
						exValueInfo.DefaultRules.Add(kid);
				}

				// Add a SetValue for the exValueInfo
				AppendSetValueForOptimziedExclusiveRuleValue(childLoadContext, exValueInfo, "false");
			}

			/// <summary>
			/// Appends an action to the end of the given context that assigns the literal value
			/// expression to the variable; for a variable named Check and value "true", the action
			/// is named "SetCheckTotrue".
			/// </summary>
			private static void AppendSetValueForOptimziedExclusiveRuleValue(LogicDefLoadContext loadContext, VariableInfo exclusiveRuleVariable, string value)
			{
				SetValueActionInfo actionInfo = loadContext.AddChildInfo<SetValueActionInfo>();

				actionInfo.FunctionId = FunctionIds.SetValueActionFunction;
				actionInfo.Name = "Set" + exclusiveRuleVariable.Name + "To" + value;
				actionInfo.TargetSourceOverrideEval = loadContext.InfoLoadEngine.BuildEngine.BuildEvalToValueInfo(exclusiveRuleVariable);
				actionInfo.ValueSourceExpression = value;

				actionInfo.IsRuleValueAssignment = true;
			}

			/// <summary>
			/// Creates the always-active boolean variable named after the rule definition in the
			/// given context, with its source definition info built from ruleDef.
			/// </summary>
			private static OptimizedExclusiveRuleValueInfo CreateValueElementForOptimziedExclusiveRuleValue(LogicDefLoadContext loadContext, ExclusiveRuleDef ruleDef)
			{
				InfoLoadEngine e = loadContext.InfoLoadEngine;

				OptimizedExclusiveRuleValueInfo toET = loadContext.AddChildInfo<OptimizedExclusiveRuleValueInfo>();
				e.CreateSourceDefInfo(ruleDef, toET);
				toET.Name = ruleDef.Name;
				toET.DataType = loadContext.InfoLoadEngine.DataTypes.Boolean;
				toET.ActivationSetting = ActivationSetting.AlwaysActive;

				return toET;
			}
		}
	}
}
