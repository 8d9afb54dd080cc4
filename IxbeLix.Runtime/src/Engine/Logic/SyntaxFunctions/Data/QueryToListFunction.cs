/*
 * Compiles a query-to-list call. It takes a query data container, a buffer size and a key, both
 * converted to strings, plus any number of substitution parameters. It passes these, together with
 * the container's Info, to the shared query data container expression.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using Expr = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class QueryToListFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = QueryToListFunctionBuilder.FunctionId;

		public override Guid Id { get { return FunctionId; } }

		protected override Expr EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expr[] args)
		{
			var functionInfo = (FunctionEvalInfo)targetInfo;

			var queryArg = Expr.Convert(args[0], typeof(IQueryDataContainer));
			var bufferSizeArg = args[1].EnsureCastToString();
			var queryKeyArg = args[2].EnsureCastToString();
			// Every argument after the third is boxed into an object array. With exactly three
			// arguments the array is empty, not null.
			var substitutionParameterArgs = Expr.NewArrayInit(typeof(object), args.Skip(3).Select(argExpr => BindingUtils.EnsureObjectResult(argExpr)));
			// Info is read from the same converted expression, so args[0] appears twice in the
			// built tree.
			var qExpr = ExpressionFactory.Property<IQueryDataContainer>(queryArg, q => q.Info);
			return DataContainerExpressions.QueryDataContainer_ToList(compileContext, queryArg, qExpr, bufferSizeArg, queryKeyArg, substitutionParameterArgs);
		}
	}
}
