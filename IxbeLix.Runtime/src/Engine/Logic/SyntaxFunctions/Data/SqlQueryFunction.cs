/*
 * Compiles a SQL query function into a single scalar query call. The first argument is the query
 * container, and every later argument is boxed into an object array of query parameters. The first
 * value of the one expected row is cast to the CLR type of the declared result type.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class SqlQueryFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = FunctionIds._SqlQueryFunction;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			var functionEvalInfo = (IFunctionEvalInfo)targetInfo;
			var queryDataContainerExpr = Expression.Convert(args[0], typeof(IQueryDataContainer));
			var parameterExpressions = new List<Expression>();
			// Starts at 1 because args[0] is the container, so with three args the query gets two
			// parameters, in argument order.
			for (int i = 1; i < args.Length; i++)
			{
				parameterExpressions.Add(BindingUtils.EnsureObjectResult(args[i]));
			}
			var queryParamsArrayExpr = Expression.NewArrayInit(typeof(object), parameterExpressions);
			return ValueAccessor.Expressions.GetFirst(
					ValueAccessor.Expressions.DataQueryScalarResult_Row(
						DataContainerExpressions.QueryDataContainer_ExecuteScalar(
							compileContext,
							queryDataContainerExpr,
							queryParamsArrayExpr,
							ScalarResultRowsBehavior.ExpectOnlyOneRow,
							Expression.Default(typeof(object)))))
				.EnsureCastTo(TypeUtils.ToCLRType(functionEvalInfo.ResultDataType, true));
		}
	}
}
