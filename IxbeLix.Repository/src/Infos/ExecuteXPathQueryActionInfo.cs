/*
 * Turns an XPath query action definition into a runtime action that runs a resolved XPath query
 * and maps its result onto a target. The nested loader validates the definition and rejects it,
 * recording an authoring error, if the query does not resolve, parameter names repeat, counts
 * differ or a parameter is not input. Otherwise it adds the info, creates one argument per query
 * parameter and sets up the result mapping. Build later compiles the container lookup, the
 * argument expressions, the mapping and an optional default value, all against one schema context.
 * GenerateTraceEvent reports the run using the static detail table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// The first two arguments spell out, as text, the full name of the nested loader class and its
	/// method, so renaming either means changing these strings too.
	/// </summary>
	[SingletonLoader("IxbeLix.Repository.Infos.ExecuteXPathQueryActionInfo+ExecuteXPathQueryActionDefLoader", "LoadExecuteXPathQueryActionDef", typeof(ExecuteXPathQueryActionDef))]
	internal class ExecuteXPathQueryActionInfo : ExecuteQueryActionInfo, IExecuteXPathQueryActionInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.SourceXPathQueryContainerEvalInfo);
		}

		/// <summary>
		/// Trace detail table read by GenerateTraceEvent; only the XPathQuery entry has a callback,
		/// which copies that detail frame's result onto the action's own trace event.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = new[]
		{
			new EvaluationDetailConfig(LogicInfoArgument.XPathQuery, EvaluationDetailType.Attribute, TraceLiterals.XPathQuery, (parentTraceEvent, sqlFrame) => parentTraceEvent.Result = sqlFrame.Result),
			new EvaluationDetailConfig(LogicInfoArgument.UseFirstMatchingRow, EvaluationDetailType.Attribute, TraceLiterals.UseFirstMatchingRow),
			new EvaluationDetailConfig(LogicInfoArgument.ParameterName, EvaluationDetailType.Evaluation, TraceLiterals.ParameterName),
			new EvaluationDetailConfig(LogicInfoArgument.ParameterValue, EvaluationDetailType.Evaluation, TraceLiterals.ParameterValue),
			new EvaluationDetailConfig(LogicInfoArgument.ResultAction, EvaluationDetailType.ComposedAction),
			new EvaluationDetailConfig(LogicInfoArgument.OutputAction, EvaluationDetailType.ComposedAction)
		};

		IXPathQueryInfo IExecuteXPathQueryActionInfo.SourceXPathQuery
		{
			get { return this.SourceXPathQuery; }
		}

		IEvalInfo IExecuteXPathQueryActionInfo.SourceXPathQueryContainerEvalInfo
		{
			get { return this.SourceXPathQueryContainerEvalInfo; }
		}

		IEvalInfo IExecuteXPathQueryActionInfo.DefaultValueEvalInfo
		{
			get { return this.DefaultValueEvalInfo; }
		}
		
		public XPathQueryInfo SourceXPathQuery { get; set; }
		public EvalInfo SourceXPathQueryContainerEvalInfo { get; set; }

		public bool ReturnFirstRow { get; set; }

		public string DefaultValueExpression { get; set; }
		public EvalInfo DefaultValueEvalInfo { get; set; }

		protected override string GetIconName() => "ExecuteXPathQuery";

		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            return base.GetLogicDebugItems().Union(new[]
            {
				new LogicDebugItem("SourceXPathQuery", this.SourceXPathQuery),
				new LogicDebugItem("SourceXPathQueryContainerEvalInfo", this.SourceXPathQueryContainerEvalInfo)
            });
        }
		/// <summary>
		/// Order matters here: the container eval and the arguments are compiled before the result
		/// mapping, and the default value is compiled only after the mapping shows what type the
		/// target has.
		/// </summary>
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);

			// The action itself evaluates to a Boolean; the query result reaches its target
			// through ResultMapping.
			this.DataType = engine.DataTypes.Boolean;

			this.FunctionId = FunctionIds.ExecuteXPathQueryActionFunction;

			var schemaContext = EvalSchemaContext.NewFromSource(this);

			// SourceXPathQuery was set by the loader, so Build must only run on infos that passed
			// loading.
			this.SourceXPathQueryContainerEvalInfo = engine.BuildEvalToGetXPathQueryDataContainer(taskFrame, schemaContext, this.SourceXPathQuery);

			foreach (var executeQueryArg in this.Arguments)
			{
				// Each argument's expression is compiled in the same schema context as the action,
				// and any failures are recorded under "Arguments".
				executeQueryArg.InputValueEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Arguments", schemaContext, executeQueryArg.SourceExpression);
			}

			// ResultMapping is set only when the definition named a non-blank assignment target
			// (see LoadQueryResultMapping); without one the else branch records an error.
			if (ResultMapping != null)
			{
				using (var resultFrame = taskFrame.BeginFrame("Result"))
				{
					resultFrame.InvokeWithErrorCheck(BuildMapping, engine, resultFrame, this.ResultMapping, this, schemaContext, true);
				}

				// DefaultValueEvalInfo is filled only when the mapped target is of a primitive
				// type and a non-blank default expression exists; in every other case it stays
				// null.
				if (ResultMapping.InternalValueEval != null && ResultMapping.InternalValueEval.ResultDataType.IsPrimitive && !string.IsNullOrWhiteSpace(this.DefaultValueExpression))
				{
					this.DefaultValueEvalInfo = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "DefaultValue", schemaContext, this.DefaultValueExpression);
				}
			}
			else
			{
				var taskError = AuthoringErrorMessages.Factory.XpathQueryAssignmentTargetIsRequired();
				taskFrame.RecordAuthoringError(taskError);
			}
		}

		protected override TraceActivityType TraceEventActivityType
		{
			get { return TraceActivityType.ExecuteXPathQueryAction; }
		}

		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// The frame's value becomes the value of the trace event, and the detail table adds
			// the query, first-row and parameter entries beneath it.
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(infoResolver.CreateTraceEvent(parentEventId, frame, TraceEventActivityType, null, frame.Value, false, languageRuleDefId, legacyDecisionTableDefId), frame, infoResolver, languageRuleDefId, true, true, EvaluationDetailConfigs);
		}

		internal class ExecuteXPathQueryActionDefLoader
		{
			[ColumnLoaderMethod("TargetQuery")]
			public static void LoadExecuteXPathQueryActionDef(LogicDefLoadContext loadContext, ExecuteXPathQueryActionDef executeXPathQueryActionDef)
			{
				var engine = loadContext.InfoLoadEngine;

				// This check fails only before any info is added, so in that case the definition
				// produces nothing at all.
				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, executeXPathQueryActionDef))
				{
					return;
				};

				XPathQueryInfo targetQuery;
				// targetQuery comes back null when the name does not resolve, and that case is
				// handled by the null check that follows.
				engine.AuthoringErrorCheckers.Ensure_ResolveToXPathQueryInfo(executeXPathQueryActionDef, "TargetQuery", executeXPathQueryActionDef.XPathQuery, out targetQuery);

				if (targetQuery == null)
				{
					return;
				}

				// Repeated parameter names are rejected here, before any name lookup, so
				// GetMatchingParmDef cannot be given two rows with the same name.
				if (!engine.AuthoringErrorCheckers.Ensure_ParameterNamesAreUnique(executeXPathQueryActionDef, "Parameters", executeXPathQueryActionDef.ParameterValues.Select(item => item.Name)))
				{
					return;
				}

				var inputParametersCount = targetQuery.Parameters.Count; // XPathQueries only support input parameters
				var argumentsCount = executeXPathQueryActionDef.ParameterValues.Count();
				
				// For example, a query with 3 parameters and a definition that supplies 2 values
				// records InvalidNumberOfQueryFunctionParameters(name, "3", "2") and stops.
				if (inputParametersCount != argumentsCount)
				{
					var err = AuthoringErrorMessages.Factory.InvalidNumberOfQueryFunctionParameters(targetQuery.Name, inputParametersCount.ToString(), argumentsCount.ToString());

					engine.RecordAuthoringError(executeXPathQueryActionDef, "Parameters", err);
					return;
				}

				// The info is added before the parameter loop, so an early return inside the loop
				// leaves an info with only some arguments and no result mapping.
				var executeQuery = loadContext.AddChildInfo<ExecuteXPathQueryActionInfo>(executeXPathQueryActionDef);
				executeQuery.ReturnFirstRow = executeXPathQueryActionDef.ReturnFirstRow;
				executeQuery.DefaultValueExpression = executeXPathQueryActionDef.DefaultReturnValue;
				
				executeQuery.SourceXPathQuery = targetQuery;

				// Arguments are appended in the query's parameter order, not in the order the
				// definition lists its values, so a value is matched to its parameter by name.
				foreach (var queryParm in executeQuery.SourceXPathQuery.Parameters)
				{
					if (queryParm.ParameterDirection == ParameterDirection.Input)
					{
						var arg = executeQuery.Arguments.AddNew();
						arg.ParameterInfo = queryParm;

						var matchingDef = GetMatchingParmDef(executeXPathQueryActionDef, queryParm);

						if (matchingDef == null)
						{
							engine.RecordAuthoringError(executeXPathQueryActionDef, "Parameters", AuthoringErrorMessages.Factory.UnmatchedParameterName(queryParm.ParameterName));
							return;
						}

						arg.SourceExpression = matchingDef.Expression.BuildFormattedRuleFormula();
					}
					else
					{
						// Any parameter that is not an input stops loading at once, which also
						// skips the result mapping.
						engine.RecordAuthoringError(executeXPathQueryActionDef, "Parameters", AuthoringErrorMessages.Factory.OnlyInputParametersAreSupportedOnExecuteXpathQuery());
						return;
					}
				}

				// The result mapping is set up last, only after every parameter has a matching
				// value.
				LoadQueryResultMapping(engine, executeQuery, executeXPathQueryActionDef);
			}

			private static NameExpressionPairDef GetMatchingParmDef(ExecuteXPathQueryActionDef executeQueryDef, ParameterInfo querySourceParmInfo)
			{
				// Names are compared case-insensitively by lowering both sides, so a value named
				// "CustId" matches a parameter named "custid"; it returns null when nothing
				// matches.
				return executeQueryDef.ParameterValues.FirstOrDefault(item => item.Name.ToLower() == querySourceParmInfo.ParameterName.ToLower());
			}

			private static void LoadQueryResultMapping(InfoLoadEngine engine, ExecuteXPathQueryActionInfo actionInfo, ExecuteXPathQueryActionDef executeQueryDef)
			{
				// If the assignment target is blank, no mapping is created, and Build then records
				// XpathQueryAssignmentTargetIsRequired.
				if (!string.IsNullOrWhiteSpace(executeQueryDef.QueryReturnAssignTo))
				{
					var mapping = engine.NewInfo<ValueMappingInfo>();
					actionInfo.ResultMapping = mapping;
					mapping.AppendToExistingCollection = executeQueryDef.AppendToTargetCollection;

					mapping.InternalValueExpression = executeQueryDef.QueryReturnAssignTo;

					// Each column mapping becomes a child mapping that pairs an external column
					// name with its formatted target expression.
					if (executeQueryDef.ColumnMappings != null && executeQueryDef.ColumnMappings.Count > 0)
					{
						foreach (var cm in executeQueryDef.ColumnMappings)
						{
							var childMapping = mapping.ChildMappings.AddNew();
							childMapping.ExternalValueName = cm.Name;
							childMapping.InternalValueExpression = cm.Expression.BuildFormattedRuleFormula();
						}
					}
				}
			}
		}

		private static class TraceLiterals
		{
			public const string XPathQuery = "XPath Query";
			public const string UseFirstMatchingRow = "Use First Matching Row";
			public const string ParameterName = "Parameter Name";
			public const string ParameterValue = "Parameter Value";
		}
	}
}
