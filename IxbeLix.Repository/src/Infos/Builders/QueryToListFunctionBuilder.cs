/*
 * Compiles a query-to-list call on the IxbeLix platform. Its arguments are a query, a value field,
 * a label, then one argument per query parameter. The query is built first and must be a SQL query
 * info, and its declared parameter count must match the trailing arguments. Only then are the
 * other arguments built and appended in order, and the call is typed as a value list.
 */
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class QueryToListFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public static readonly Guid FunctionId = new Guid("77c6db3d-20a7-4ab2-8425-de0a33944675");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 3);
			FunctionEvalInfo functionEvalInfo = engine.NewInfo<FunctionEvalInfo>();

			functionEvalInfo.FunctionSyntax = CoreLanguageConstants.TableLookupFunctions.QueryToList;
			functionEvalInfo.FunctionId = FunctionId;
			functionEvalInfo.ResultDataType = engine.DataTypes.ValueList;
			EvalInfo evalToQuery = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]);
			// Both checks must pass, because the result context is converted to a SqlQueryInfo on
			// the next line.
			if (!evalToQuery.ResultDataType.IsQuery || !evalToQuery.ResultContext.IsSqlQueryInfo)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAQuery(functionNode.Arguments[0].ToString()), sourceNode);
			}

			SqlQueryInfo sqlQueryInfo = evalToQuery.ResultContext.ToSqlQueryInfo();
			// The first three arguments are fixed and the rest are parameters; a query with 2
			// parameters needs 5 arguments, so 4 or 6 fail here.
			int specifiedQueryParameterCount = functionNode.Arguments.Count - 3;
			int sqlQueryParameterCount = sqlQueryInfo.Parameters.Count;

			if (specifiedQueryParameterCount != sqlQueryParameterCount)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.InvalidNumberOfQueryFunctionParameters(sqlQueryInfo.Name, sqlQueryParameterCount.ToString(), specifiedQueryParameterCount.ToString()), sourceNode);
			}

			EvalInfo evalToValueField = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]);
			EvalInfo evalToValueLabel = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[2]);

			functionEvalInfo.Arguments.Add(evalToQuery);
			functionEvalInfo.Arguments.Add(evalToValueField);
			functionEvalInfo.Arguments.Add(evalToValueLabel);

			for (int ndx = 3; ndx < functionNode.Arguments.Count; ndx++)
			{
				var queryParameterEval = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[ndx]);
				functionEvalInfo.Arguments.Add(queryParameterEval);
			}

			return functionEvalInfo;
		}
	}
}
