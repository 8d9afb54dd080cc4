/*
 * Models an action that runs a SQL query. The loader resolves the query and checks that the
 * definition supplies exactly the query's parameters, matched by name ignoring case. It adds one
 * argument per query parameter, an output mapping for each output parameter that has a target, and
 * a result mapping with optional column mappings. Build compiles the query container, the
 * arguments, the output mappings and the result mapping, each in its own named frame, and compiles
 * a default value only for a primitive result. The output mappings collection is exposed read-only
 * through the interface, and tracing expands details from a static config table.
 */
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	internal class ExecuteSqlQueryActionInfo : ExecuteQueryActionInfo, IExecuteSqlQueryActionInfo
	{
		#region Info members

		/// <summary>
		/// Created in Initialize; OutputMappings is null until Initialize has run.
		/// </summary>
		private ExecuteSqlQueryActionInfoOutputMappingsCollection _outputMappings;

		protected override void Initialize()
		{
			// The mappings collection is created after the base members are initialized.
			base.Initialize();

			// NOTE: Called last (after all other members are initialized)
			_outputMappings = new ExecuteSqlQueryActionInfoOutputMappingsCollection(this);
		}

		/// <summary>
		/// Output mappings are recorded as updated, while the query container and the default value
		/// are recorded as consumed.
		/// </summary>
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SourceSqlQueryContainerEvalInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, OutputMappings.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, DefaultValueEvalInfo);
		}

		#endregion

		#region IExecuteSqlQueryActionInfo members

		ISqlQueryInfo IExecuteSqlQueryActionInfo.SourceSqlQuery
		{
			get { return SourceSqlQuery; }
		}

		IEvalInfo IExecuteSqlQueryActionInfo.SourceSqlQueryContainerEvalInfo
		{
			get { return SourceSqlQueryContainerEvalInfo; }
		}

		IExecuteSqlQueryActionInfoOutputMappingsCollection IExecuteSqlQueryActionInfo.OutputMappings
		{
			// Interface callers get the read-only wrapper, not the writable collection.
			get { return OutputMappings.ReadOnly; }
		}

		IEvalInfo IExecuteSqlQueryActionInfo.DefaultValueEvalInfo
		{
			get { return DefaultValueEvalInfo; }
		}

		#endregion

		#region Auto Properties

		public SqlQueryInfo SourceSqlQuery { get; set; }

		/// <summary>
		/// Copied from the resolved query; the loader rejects column mappings when this is Execute.
		/// </summary>
		public SqlQueryCommandType CommandType { get; set; }

		public EvalInfo SourceSqlQueryContainerEvalInfo { get; set; }

		public bool ReturnFirstRow { get; set; }

		public ExecuteSqlQueryActionInfoOutputMappingsCollection OutputMappings { get { return _outputMappings; } }

		/// <summary>
		/// Set to true by the output mappings collection whenever it changes.
		/// </summary>
		public bool OutputMappings_HasMembers { get; set; }

		/// <summary>
		/// Raw default formula; it is compiled only when the result maps to a primitive type.
		/// </summary>
		public string DefaultValueExpression { get; set; }

		public EvalInfo DefaultValueEvalInfo { get; set; }

		#endregion

		#region Icon & DebugInfo Support

		protected override string GetIconName()
		{
			return "ExecuteSqlQuery";
		}

		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			// Union rather than Concat drops any item equal to one already in the base list.
			return base.GetLogicDebugItems()
			.Union(new[]
			{
				new LogicDebugItem("SourceSqlQuery", SourceSqlQuery),
				new LogicDebugItem("SourceSqlQueryContainerEvalInfo", SourceSqlQueryContainerEvalInfo),
				new LogicDebugItem("OutputMappings", OutputMappings),
				new LogicDebugItem("DefaultValueEvalInfo", DefaultValueEvalInfo),
				new LogicDebugItem("ReturnFirstRow", ReturnFirstRow),
			});
		}

		#endregion

		/// <summary>
		/// Sets a Boolean result type and the SQL function id, then builds the query container and
		/// every argument, output mapping and result mapping in one shared schema context. Each
		/// item is built inside a frame labelled with its parameter or output name.
		/// </summary>
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			DataType = engine.DataTypes.Boolean;
			FunctionId = FunctionIds.ExecuteSqlQueryActionFunction;

			var schemaContext = EvalSchemaContext.NewFromSource(this);

			// Built from SourceSqlQuery, which the loader sets before adding any arguments.
			SourceSqlQueryContainerEvalInfo = engine.BuildEvalToGetSqlQueryDataContainer(taskFrame, schemaContext, SourceSqlQuery);

			foreach (var arg in Arguments)
			{
				// Every argument here has a ParameterInfo, because the loader sets it right after
				// AddNew.
				using (var argFrame = taskFrame.BeginFrame("Argument: " + arg.ParameterInfo.ParameterName))
				{
					argFrame.InvokeWithErrorCheck(BuildArgumentInputValue, engine, argFrame, arg, schemaContext);
				}
			}

			foreach (var mapping in OutputMappings)
			{
				using (var mappingFrame = taskFrame.BeginFrame("Output Parameter: " + mapping.ExternalValueName))
				{
					mappingFrame.InvokeWithErrorCheck(BuildMapping, engine, mappingFrame, mapping, this, schemaContext, true);
				}
			}

			if (ResultMapping != null)
			{
				using (var mappingFrame = taskFrame.BeginFrame("Result"))
				{
                    mappingFrame.InvokeWithErrorCheck(BuildMapping, engine, mappingFrame, ResultMapping, this, schemaContext, true);
				}
                // The default value is compiled only when the result mapping's eval exists, its
                // result type is primitive and a non-blank default formula was given; otherwise
                // DefaultValueEvalInfo stays unset.
                if (ResultMapping.InternalValueEval != null && ResultMapping.InternalValueEval.ResultDataType.IsPrimitive && !String.IsNullOrWhiteSpace(DefaultValueExpression))
                    DefaultValueEvalInfo = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "DefaultValue", schemaContext, DefaultValueExpression);
			}
		}

		/// <summary>
		/// The query and first-row entries are attributes, the parameter entries are evaluations,
		/// and the result and output entries expand nested composed actions.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
		{
			new EvaluationDetailConfig(LogicInfoArgument.SqlQuery, EvaluationDetailType.Attribute, TraceLiterals.SqlQuery,
				(Runtime.Tracing.Events.TraceEvent parentTraceEvent, Runtime.Tracing.Frames.ITraceFrame sqlFrame) =>
				{
					// Copies the SQL frame's result onto the action's own trace event.
					parentTraceEvent.Result = sqlFrame.Result;
				}),
			new EvaluationDetailConfig(LogicInfoArgument.UseFirstMatchingRow, EvaluationDetailType.Attribute, TraceLiterals.UseFirstMatchingRow),
			new EvaluationDetailConfig(LogicInfoArgument.ParameterName, EvaluationDetailType.Evaluation, TraceLiterals.ParameterName),
			new EvaluationDetailConfig(LogicInfoArgument.ParameterValue, EvaluationDetailType.Evaluation, TraceLiterals.ParameterValue),
			new EvaluationDetailConfig(LogicInfoArgument.ResultAction, EvaluationDetailType.ComposedAction),
			new EvaluationDetailConfig(LogicInfoArgument.OutputAction, EvaluationDetailType.ComposedAction),
		};

		protected override Runtime.Tracing.Frames.TraceActivityType TraceEventActivityType
		{
			get { return Runtime.Tracing.Frames.TraceActivityType.ExecuteSqlQueryAction; }
		}

		public override IEnumerable<Runtime.Tracing.Events.TraceEventFrameSet> GenerateTraceEvent(
			int parentEventId,
			Runtime.Tracing.Frames.ITraceFrame frame,
			IInfoResolver infoResolver,
			Guid languageRuleDefId,
			Guid legacyDecisionTableDefId)
		{
			// The frame's value becomes the event value before the details are expanded.
			var traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceEventActivityType, null, frame.Value, false, languageRuleDefId, legacyDecisionTableDefId);
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, true, true, EvaluationDetailConfigs);
		}

		internal static class ExecuteSqlQueryActionDefLoader
		{
			private static ExecuteSqlQueryActionParameterValueDef GetMatchingParmDef(ExecuteSqlQueryActionDef executeQueryDef, ParameterInfo querySourceParmInfo)
			{
				// Matching ignores case under the current culture, and when duplicates exist the
				// first matching definition wins.
				return executeQueryDef.ParameterValues.FirstOrDefault(item => String.Equals(item.Name, querySourceParmInfo.ParameterName, StringComparison.CurrentCultureIgnoreCase));
			}

			/// <summary>
			/// Unlike the other loaders, the info is added before the query is resolved. A failed
			/// resolution, parameter count or name match returns with a partly filled info already
			/// in place.
			/// </summary>
			public static void LoadExecuteSqlQueryActionDef(LogicDefLoadContext loadContext, ExecuteSqlQueryActionDef executeQueryDef)
			{
				var engine = loadContext.InfoLoadEngine;

				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, executeQueryDef))
					return;

				var actionInfo = loadContext.AddChildInfo<ExecuteSqlQueryActionInfo>(executeQueryDef);
				actionInfo.ReturnFirstRow = executeQueryDef.ReturnFirstRow;
				actionInfo.DefaultValueExpression = executeQueryDef.DefaultReturnValue;

				SqlQueryInfo sqlQueryInfo;
				if (!engine.AuthoringErrorCheckers.Ensure_ResolveToSqlQueryInfo(executeQueryDef, "TargetQuery", executeQueryDef.SqlQuery, out sqlQueryInfo))
					return;

				actionInfo.SourceSqlQuery = sqlQueryInfo;
				actionInfo.CommandType = sqlQueryInfo.CommandType;

				// For example, a query with three parameters and a definition with two records an
				// error with "3" and "2" and adds no arguments.
				var infoParmsCount = sqlQueryInfo.Parameters.Count;
				var defParmsCount = executeQueryDef.ParameterValues.Count();

				if (infoParmsCount != defParmsCount)
				{
					var msg = AuthoringErrorMessages.Factory.InvalidNumberOfQueryFunctionParameters(sqlQueryInfo.Name,
						infoParmsCount.ToString(),
						defParmsCount.ToString());

					engine.RecordAuthoringError(executeQueryDef, "Parameters", msg);
					return;
				}
				// Arguments are added in the query's parameter order, not in the definition's
				// order.
				foreach (var queryFunctionParmInfo in sqlQueryInfo.Parameters)
				{
					var parmValueDef = GetMatchingParmDef(executeQueryDef, queryFunctionParmInfo);

					if (parmValueDef == null)
					{
						engine.RecordAuthoringError(executeQueryDef, "Parameters", AuthoringErrorMessages.Factory.UnmatchedParameterName(queryFunctionParmInfo.ParameterName));
						return;
					}

					var fAInfo = actionInfo.Arguments.AddNew();
					fAInfo.ParameterInfo = queryFunctionParmInfo;

                    // Output-direction parameters get an empty source; every other parameter takes
                    // its formula from the matching definition.
                    fAInfo.SourceExpression = queryFunctionParmInfo.ParameterDirection == ParameterDirection.Output ? string.Empty : parmValueDef.ArgValue.BuildFormattedRuleFormula();

					// A parameter that is not Output-direction but is flagged
					// IsUsedAsOutputParameter gets both a source formula and an output mapping.
					if (queryFunctionParmInfo.IsUsedAsOutputParameter)
					{
						// An output mapping is added only when the definition names a target. For
						// example, an output parameter with the value "Order.Total" becomes a
						// mapping from that parameter's name into "Order.Total".
						if (!String.IsNullOrEmpty(parmValueDef.ArgValue?.BuildFormattedRuleFormula()))
						{
							var outputMapping = actionInfo.OutputMappings.AddNew();
							outputMapping.InternalValueExpression = parmValueDef.ArgValue.BuildFormattedRuleFormula();
							outputMapping.ExternalValueName = queryFunctionParmInfo.ParameterName;
						}
					}
				}

				// Reached only when every query parameter matched a definition.
				LoadQueryResultMapping(loadContext.InfoLoadEngine, actionInfo, executeQueryDef);
			}

			private static void LoadQueryResultMapping(InfoLoadEngine engine, ExecuteSqlQueryActionInfo actionInfo, ExecuteSqlQueryActionDef executeQueryDef)
			{
				// With no result target, ResultMapping stays null and Build skips the result
				// frame.
				if (String.IsNullOrEmpty(executeQueryDef.QueryReturnAssignTo))
					return;

				// The result mapping is attached before the column checks, so it stays on the
				// action even when the check below throws.
				var resultInfo = engine.NewInfo<ValueMappingInfo>();
				resultInfo.AppendToExistingCollection = executeQueryDef.AppendToTargetCollection;
				resultInfo.InternalValueExpression = executeQueryDef.QueryReturnAssignTo;
				actionInfo.ResultMapping = resultInfo;

				// Without column mappings, the whole result is assigned to the target expression.
				if (executeQueryDef.ColumnMappings == null || executeQueryDef.ColumnMappings.Count == 0)
					return;

				// Thrown instead of recorded, after ResultMapping has already been assigned.
				if (actionInfo.CommandType == SqlQueryCommandType.Execute)
					throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Execute queries do not support column mappings. Column mappings are only supported when using a select query."));

				// Each column mapping becomes a child mapping from the column name to its formula.
				foreach (var mappingDef in executeQueryDef.ColumnMappings)
				{
					var mappingInfo = resultInfo.ChildMappings.AddNew();
					mappingInfo.ExternalValueName = mappingDef.Name;
					mappingInfo.InternalValueExpression = mappingDef.Expression.BuildFormattedRuleFormula();
				}
			}
		}

		/// <summary>
		/// Labels shown for the trace details of this action.
		/// </summary>
		private static class TraceLiterals
		{
			public const string SqlQuery = "SQL Query";
			public const string UseFirstMatchingRow = "Use First Matching Row";
			public const string ParameterName = "Parameter Name";
			public const string ParameterValue = "Parameter Value";
		}
	}
}
