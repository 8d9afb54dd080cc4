/*
 * Compiles an XPath query action into an expression tree that evaluates the source container,
 * gathers the parameter values into an object array, executes the query rows on that container,
 * maps the rows onto the result mapping and then yields true. The query text, each parameter name
 * and the first-row flag go through instrumentation expressions. Each one is placed as a leading
 * statement of a block, so it runs before the value it accompanies. The block's value is that
 * accompanying value, so the instrumentation result is discarded. A single block variable carries
 * the result set from execution to mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Engine.Data;
using static IxbeLix.Runtime.Engine.Data.ValueAccessor.Expressions;

#nullable enable
namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal class ExecuteXPathQueryActionFunction : Function
    {
        /// <summary>
        /// Returns the Guid held in the static field at the end of the class.
        /// </summary>
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
        {
            // A direct cast, so an info of any other type throws InvalidCastException while the
            // expression is being built.
            var targetInfo = (IExecuteXPathQueryActionInfo)info;

            // Expression.Convert becomes a runtime cast, so a container value that is not an
            // IQueryDataContainer fails only when the compiled expression runs.
            Expression dataContainerExpr = Expression.Convert(
                ExpressionBuilder.BuildFunctionArgument(
                    compileContext,
                    targetInfo.SourceXPathQueryContainerEvalInfo,
                    LogicInfoArgument.ExecuteXPathQueryAction_SourceXPathContainerEvalInfo), typeof(IQueryDataContainer));

            var xpathQueryInfo = targetInfo.SourceXPathQuery;
            // The block's value is still the container; the query-text instrumentation only runs
            // first, and the text itself is a compile-time constant.
            dataContainerExpr = Expression.Block(
                ExpressionBuilder.InstrumentFunctionArgument(compileContext, xpathQueryInfo, LogicInfoArgument.ExecuteXPathQueryActionFunction_XPathText, Expression.Constant(xpathQueryInfo.QueryText)),
                dataContainerExpr);

            // One element per argument, in the order of targetInfo.Arguments. Each element's block
            // yields only the value, so the array carries values by position and no names.
            Expression paramArgumentsExpression = Expression.NewArrayInit(
                typeof(object),
                targetInfo.Arguments.AsEnumerable().Select(
                    argInfo =>
                    {
                        // The declared parameter type is mapped to a CLR type. The evaluated input
                        // is cast to it before being turned into an object for the array.
                        Type parameterType = TypeUtils.ToCLRType(argInfo.ParameterInfo.ParameterType, false);
                        var inputValueEvalInfo = argInfo.InputValueEval;

                        Expression parameterNameExpr = ExpressionBuilder.InstrumentFunctionArgument(
                            compileContext,
                            argInfo,
                            LogicInfoArgument.ExecuteQueryArgument_ParameterName,
                            Expression.Constant(argInfo.ParameterInfo.ParameterName));

                        Expression valueExpr = BindingUtils.EnsureObjectResult(
                            ExpressionBuilder.BuildFunctionArgument(
                                compileContext,
                                inputValueEvalInfo,
                                LogicInfoArgument.ExecuteQueryArgument_InputValue).EnsureCastTo(parameterType));

                        // The name expression runs only for its instrumentation; the block's value
                        // is valueExpr.
                        return Expression.Block(parameterNameExpr, valueExpr);
                    }));

            // Holds the executed result set so that its Rows can be read by the mapping step after
            // execution.
            ParameterExpression tempResult = Expression.Variable(typeof(DataQueryResultSet));
            // ReturnFirstRow is baked in as a constant, instrumented, and passed as the last
            // argument of ExecuteRows.
            Expression returnFirstRowExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, targetInfo, LogicInfoArgument.UseFirstMatchingRow, Expression.Constant(targetInfo.ReturnFirstRow));
            Expression executeRowsExpression = DataContainerExpressions.QueryDataContainer_ExecuteRows(compileContext, dataContainerExpr, paramArgumentsExpression, returnFirstRowExpr);

            // With no default configured, the default is null, as for the SQL query action.
            Expression defaultValueExpr = (targetInfo.DefaultValueEvalInfo == null)
                ? Expression.Default(typeof(Object))
                : BindingUtils.EnsureObjectResult(ExpressionBuilder.BuildFunctionArgument(compileContext, targetInfo.DefaultValueEvalInfo, LogicInfoArgument.Default));

            // Executes the rows, maps them onto the result mapping with the default value as the
            // extra argument, and then yields true, as every action here does.
            var expressions = new List<Expression> { 
                Expression.Assign(tempResult, executeRowsExpression),
                ValueMappingHelpers.MapInboundQueryResult(
       compileContext, DataQueryResultSet_Rows(tempResult),
                    defaultValueExpr,
                    targetInfo.ResultMapping),
                TrueExpression};

            // Declares tempResult for the block's scope; the block's value is TrueExpression, its
            // last expression.
            return Expression.Block(new ParameterExpression[] { tempResult }, expressions);
        }

        private static readonly Guid FunctionId = FunctionIds.ExecuteXPathQueryActionFunction;
    }
}
