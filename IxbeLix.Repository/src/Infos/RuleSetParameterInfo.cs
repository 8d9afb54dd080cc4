/*
 * Represents a parameter of a rule set: its data type, whether a missing value is created
 * automatically, and which elements may access it. The nested loader validates all parameters of
 * an explicitly fired rule set, then creates one info per parameter, resolving its data type and
 * adding entity parameters to the rule set's transient child containers. When AutoCreate is set,
 * Build compiles an evaluation that creates an empty container, or an empty literal string for
 * other types. Access is allowed only from logic infos below the parameter's logical parent
 * container, and tracing reports the value from the parameter-value argument frame.
 */
namespace IxbeLix.Repository.Infos
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Builders;
	using Loaders;
	using RuleElements;
	using Runtime.Tracing.Events;
	using Runtime.Tracing.Frames;

	internal class RuleSetParameterInfo
		: LogicInfo
		, IRuleSetParameterInfo
	{
		#region Initialization

		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// AutoCreateWhenNullEvalInfo is assigned only by Build when AutoCreate is set.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, AutoCreateWhenNullEvalInfo);
		}

		#endregion

		#region IRuleSetParameterInfo Members

		IEvalInfo IRuleSetParameterInfo.AutoCreateWhenNullEvalInfo
		{
			get { return AutoCreateWhenNullEvalInfo; }
		}
		#endregion // IRuleSetParameterInfo Members

		public bool AutoCreate { get; set; }
		public EvalInfo AutoCreateWhenNullEvalInfo { get; set; }

		protected override  string GetIconName()
		{
			// Collections are tested first, so an entity collection gets "EntityCollection" and
			// never "EntityField".
			if (IsCollection)
            {
                if (DataType.IsEntityCollection)
                    return "EntityCollection";

                return "Collection";
            }

			if (DataType.IsEntity)
				return "EntityField";

			return "Field";
		}

		#region Code generation and build
		
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			FunctionId = FunctionIds.RuleSetParameterFunction;

			// With AutoCreate off, AutoCreateWhenNullEvalInfo is left untouched.
			if (AutoCreate)
			{
				// Containers get a freshly created container of the parameter's own type; any
				// other type, such as a number field, gets an empty literal string evaluation.
				if (DataType.IsContainer)
				{
					AutoCreateWhenNullEvalInfo = engine.BuildEvalToCreateContainer(this.DataType.ToContainerInfo(), null, true);
				}
				else
				{
					AutoCreateWhenNullEvalInfo = LiteralStringFunctionBuilder.BuildEvalToEmptyLiteralString(engine);
				}
			}
		}

		#endregion

		#region Resolution and Validation

		public override bool SupportsAuthoredValueAssignment(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
		{
			// Both the data type check and the access check must pass; the reason from the first
			// one that fails is handed back.
			if (!this.DataType.DataTypeSupportsAuthoredValueAssignment(out reasonForNotSupporting))
				return false;

			return SupportsAuthoredValueAccess(fromCallingContext, out reasonForNotSupporting);
		}
		
		public override bool SupportsAuthoredValueAccess(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
		{
			// A caller that is not a LogicInfo, or one outside this parameter's logical parent
			// container, gets the same "same ruleset" error.
			if (!(fromCallingContext is LogicInfo))
			{
				reasonForNotSupporting = AuthoringErrorMessages.Factory.RulesetParametersCanOnlyBeAccessedByElementsInTheSameRuleset();
				return false;
			}

			if (!((LogicInfo)fromCallingContext).IsDescendentOf(LogicalParentContainer))
			{
				reasonForNotSupporting = AuthoringErrorMessages.Factory.RulesetParametersCanOnlyBeAccessedByElementsInTheSameRuleset();
				return false;
			}

			reasonForNotSupporting = null;
			return true;
		}
		
		public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			// When checkList cannot take this info's id, nothing is yielded, which ends repeated
			// visits to the same parameter.
			if (checkList.FailedToAdd(InfoId))
				yield break;

			// Only container types expose member names; a null or non-container type yields none.
			if (DataType != null)
			{
				if (DataType.IsContainer)
				{
					foreach (var resolvableName in DataType.ToContainerInfo().GetResolvableNames(checkList, localOnly, matchingName))
					{
						yield return resolvableName;
					}
				}
			}
		}

		#endregion

		#region Runtime
		public override bool DependencyPublisher 
		{ 
			get { return false; }
		}

		public override bool StoresExecutionResult
		{
			get { return false; }
		}

		// NOTE: This must return true because the instance data is a public field on a private class.
		public override bool IsTransientState
		{
			get { return true; }
		}

		public override bool IsRuleSetParameter
		{
			get { return true; }
		}

		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// Guid.Empty is passed in place of languageRuleDefId.
			TraceEvent traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.RuleSetParameter, null, null, false, Guid.Empty, legacyDecisionTableDefId);

			// Only the first child frame evaluating the parameter-value argument is used; with
			// none, the event keeps the result it was created with.
			foreach (var childFrame in frame.GetNonPassthroughChildFrames().Where(f => f.ActivityType == TraceActivityType.EvaluateFunctionArgument)
				.Where(f => LogicInfoArgument.ParameterValue.EqualsName(f.Name)))
			{
				traceEvent.Result = childFrame.Result;
				break;
			}

			// An empty frame list is returned with the event, so nothing below this frame is
			// traced further.
			yield return new TraceEventFrameSet(traceEvent, Enumerable.Empty<ITraceFrame>());
		}

		#endregion

		#region RuleSetParameterDefLoader Inner Class

		internal static class RuleSetParameterDefLoader
		{
			/// <summary>
			/// Every check runs on every parameter before the result is returned, so all errors are
			/// recorded in one pass; an invalid type on one parameter and a duplicate name
			/// elsewhere both get reported.
			/// </summary>
			private static bool Ensure_NoParameterAuthoringErrors(InfoLoadEngine engine, RuleSetDef ruleSetDef)
			{
				// We don't need to check for TC errors because only fields and complex collections can be a ruleset parameter, and TCs / simple collections cannot
				if (ruleSetDef.FireMode != RuleSetFireMode.Explicit)
					return true; // Conversions from Explicit to Auto will be checked and caught in RuleSetInfo.RuleSetInfoLoader.LoadRuleSetInfoFromRuleSetDef

				var parameters = ruleSetDef.Parameters.Cast<RuleSetParameterDef>();
				// A rule set with no parameters passes.
				if (!parameters.Any())
					return true;

				IEnumerable<string> names = parameters.Select(def => def.Name);

				// Set to true once any check fails; the return inverts it.
				var retVal = false;
				foreach (RuleSetParameterDef parm in parameters)
				{
					if (!engine.AuthoringErrorCheckers.Ensure_IsValidRulesetParameterDataType(parm, parm.DataType, parm.IsCollection, parm.DataTypeEntityName))
						retVal = true;

					if (!engine.AuthoringErrorCheckers.Ensure_IsValidElementName(parm.Name, parm.IsCollection, parm, "Parm"))
						retVal = true;
				}

				if (!engine.AuthoringErrorCheckers.Ensure_ParameterNamesAreUnique(ruleSetDef, "ParameterNames", names))
					retVal = true;

				return !retVal;
			}

            /// <summary>
            /// The info is added to the rule set's Parameters before the type is resolved, so a
            /// BuildException here leaves it registered without a data type.
            /// </summary>
            public static void LoadRuleSetParameterDef(LogicDefLoadContext loadContext, RuleSetInfo ruleSetInfo, RuleSetParameterDef parmDef)
			{
				InfoLoadEngine engine = loadContext.InfoLoadEngine;

				var parmInfo = loadContext.AddChildInfo<RuleSetParameterInfo>(parmDef);
				ruleSetInfo.Parameters.Add(parmInfo);

				DataTypeInfo dataType;
				if (!engine.DataTypes.TryResolveDataType(parmDef.DataType, parmDef.DataTypeEntityName, out dataType))
					throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unable to resolve parameter data type"));

				parmInfo.DataType = dataType;
				parmInfo.AutoCreate = parmDef.AutoCreate;
				// Parameters are always active.
				parmInfo.ActivationSetting = ActivationSetting.AlwaysActive;
				engine.CreateSourceDefInfo(parmDef, parmInfo);

				if (parmInfo.DataType.IsEntity)
					ruleSetInfo.TransientChildContainers.Add(parmInfo);
			}

			public static void LoadRuleSetParametersDefs(LogicDefLoadContext loadContext, RuleSetInfo ruleSetInfo, RuleSetDef ruleSetDef)
			{
				// A null Parameters list loads nothing; a rule set that is not fired explicitly
				// passes validation, but its parameters are never loaded.
				if (ruleSetDef.Parameters != null)
				{
					if (!Ensure_NoParameterAuthoringErrors(loadContext.InfoLoadEngine, ruleSetDef))
						return;
					if (ruleSetDef.FireMode == RuleSetFireMode.Explicit)
					{
						foreach (RuleSetParameterDef parmDef in ruleSetDef.Parameters)
						{
							LoadRuleSetParameterDef(loadContext, ruleSetInfo, parmDef);
						}
					}
				}
			}
		}

		#endregion RuleSetParameterDefLoader Inner Class

	}
}
