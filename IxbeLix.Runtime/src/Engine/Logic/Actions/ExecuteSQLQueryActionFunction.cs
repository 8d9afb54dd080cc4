/*
 * Compiles an action that runs a query against a query data container and maps the results back
 * into rule state. BuildExpression evaluates the container, preceded by instrumentation of the
 * query text. It then evaluates every argument into an object array in the order the arguments are
 * listed, and picks one of three execution calls by command type. The result is stored in a local
 * variable, and the optional result and output mappings read row, value or scalar data and output
 * parameters from it. The generated block always ends by returning true.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal class ExecuteSQLQueryActionFunction : Function
	{
		private static readonly Guid FunctionId = FunctionIds.ExecuteSqlQueryActionFunction;

		public override Guid Id
		{
			get
			{
				return FunctionId;
			}
		}

		protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
		{
			var actionInfo = (IExecuteSqlQueryActionInfo)info;
			Expression sqlQueryCondtainer = Expression.Convert(ExpressionBuilder.BuildFunctionArgument(compileContext, actionInfo.SourceSqlQueryContainerEvalInfo, LogicInfoArgument.ContainerEvalInfo),
														typeof(IQueryDataContainer));

			var queryProvider = actionInfo.SourceSqlQuery;
			sqlQueryCondtainer = Expression.Block(ExpressionBuilder.InstrumentFunctionArgument(compileContext, queryProvider, LogicInfoArgument.Query, Expression.Constant(queryProvider.QueryText)), sqlQueryCondtainer);

			// This query is lazy; NewArrayInit enumerates it, so each argument becomes one element
			// of an object[] in the order the arguments are listed.
			var parameters = from argInfo in actionInfo.Arguments.AsEnumerable() select ParameterFromArgument(compileContext, argInfo);
			var sqlParametersExpr = Expression.NewArrayInit(typeof(object), parameters);

			// With no default eval the default is a null object; it feeds both the scalar call and
			// the result mapping.
			Expression defaultValueExpr = (actionInfo.DefaultValueEvalInfo == null)
											? Expression.Default(typeof(object))
											: BindingUtils.EnsureObjectResult(ExpressionBuilder.BuildFunctionArgument(compileContext, actionInfo.DefaultValueEvalInfo, LogicInfoArgument.Default));

			Expression queryResultExpr;
			ParameterExpression resultVar;
			Expression resultExpr;
			Expression outputParametersExpr;

			// SelectRows reads rows, Execute reads the command's value, and every other command
			// type falls to the scalar branch. Each branch sets resultVar, resultExpr and
			// outputParametersExpr together for the shared code below.
			if (actionInfo.CommandType == SqlQueryCommandType.SelectRows)
			{
				resultVar = Expression.Variable(typeof(DataQueryResultSet));
				resultExpr = ValueAccessor.Expressions.DataQueryResultSet_Rows(resultVar);
				outputParametersExpr = ValueAccessor.Expressions.DataQueryResultSet_OutputParameters(resultVar);

				var returnFirstRowExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, actionInfo, LogicInfoArgument.ReturnFirstRowEnabled,
					Expression.Constant(actionInfo.ReturnFirstRow));

				queryResultExpr = DataContainerExpressions.QueryDataContainer_ExecuteRows(compileContext, sqlQueryCondtainer, sqlParametersExpr, returnFirstRowExpr);
			}
			else if (actionInfo.CommandType == SqlQueryCommandType.Execute)
			{
				resultVar = Expression.Variable(typeof(DataQueryExecuteResult));
				resultExpr = ValueAccessor.Expressions.DataQueryExecuteResult_Value(resultVar);
				outputParametersExpr = ValueAccessor.Expressions.DataQueryExecuteResult_OutputParameters(resultVar);

				queryResultExpr = DataContainerExpressions.QueryDataContainer_Execute(compileContext, sqlQueryCondtainer, sqlParametersExpr);
			}
			else
			{
				resultVar = Expression.Variable(typeof(DataQueryScalarResult));
				resultExpr = ValueAccessor.Expressions.DataQueryScalarResult_Row(resultVar);
				outputParametersExpr = ValueAccessor.Expressions.DataQueryScalarResult_OutputParameters(resultVar);

				// ReturnFirstRow chooses between taking the first row and expecting at most one row of the
				// scalar result.
				var returnRows = actionInfo.ReturnFirstRow ? ScalarResultRowsBehavior.TakeFirstRow : ScalarResultRowsBehavior.ExpectOnlyOneRow;
				queryResultExpr = DataContainerExpressions.QueryDataContainer_ExecuteScalar(compileContext, sqlQueryCondtainer, sqlParametersExpr, returnRows, defaultValueExpr);
			}

			var statements = new System.Collections.Generic.List<Expression>();
			statements.Add(Expression.Assign(resultVar, queryResultExpr));

			// Mappings run after the query result is assigned, the result mapping first and then
			// the output parameters; either is skipped when null.
			if (actionInfo.ResultMapping != null)
			{
				statements.Add(ValueMappingHelpers.MapInboundQueryResult(compileContext, resultExpr, defaultValueExpr, actionInfo.ResultMapping));
			}

			if (actionInfo.OutputMappings != null)
			{
				statements.Add(ValueMappingHelpers.MapInbound(compileContext, outputParametersExpr, actionInfo.OutputMappings));
			}

			statements.Add(TrueExpression);

			return Expression.Block(new[] { resultVar }, statements);
		}

		private static Expression ParameterFromArgument(FunctionCompileContext compileContext, IExecuteQueryArgumentInfo argInfo)
		{
			// Each argument value is converted to the CLR type of its declared parameter type and
			// then boxed, so the query receives values of the declared types. The name
			// instrumentation runs before the value is evaluated.
			var paramType = TypeUtils.ToCLRType(argInfo.ParameterInfo.ParameterType, true);

			var babyEvalInfo = argInfo.InputValueEval;
			var nameExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, argInfo, LogicInfoArgument.Name, Expression.Constant(argInfo.ParameterInfo.ParameterName));
			var valueExpr = BindingUtils.EnsureObjectResult(ExpressionBuilder.BuildFunctionArgument(compileContext, babyEvalInfo, LogicInfoArgument.Value).EnsureCastTo(paramType));
			return Expression.Block(nameExpr, valueExpr);
		}
	}
}
