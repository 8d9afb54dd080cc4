/*
 * Compiles an XPath query function the same way as a scalar data query. The first argument is the
 * query container and the rest become an object array of parameters. The first value of the one
 * expected row is returned without any cast to a declared result type.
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
	internal sealed class XPathQueryFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = FunctionIds._XPathQueryFunction;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			var queryDataContainerExpr = Expression.Convert(args[0], typeof(IQueryDataContainer));
            var parameterExpressions = new List<Expression>();
            for (int i = 1; i < args.Length; i++)
            {
                // Unlike the SQL function, each parameter passes through TypeUtils.ToNonNullable
                // before it is boxed into the object array.
                parameterExpressions.Add(BindingUtils.EnsureObjectResult(TypeUtils.ToNonNullable(args[i])));
            }
            var queryParamsArrayExpr = Expression.NewArrayInit(typeof(object), parameterExpressions);

			return ValueAccessor.Expressions.GetFirst(
				ValueAccessor.Expressions.DataQueryScalarResult_Row(
					DataContainerExpressions.QueryDataContainer_ExecuteScalar(
						compileContext,
						queryDataContainerExpr,
						queryParamsArrayExpr,
						ScalarResultRowsBehavior.ExpectOnlyOneRow,
						Expression.Default(typeof(object)))));
		}
	}
}
