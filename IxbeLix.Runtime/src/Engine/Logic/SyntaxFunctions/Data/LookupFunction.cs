/*
 * Compiles a table lookup into one block. The block holds the table data container in a local,
 * runs a scalar query against it for the given column and where clause, takes only the first
 * matching row, and returns the first value of that row. The optional fourth argument is the
 * default passed to the scalar query.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using Expr = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class LookupFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = LookupFunctionBuilder.FunctionId;

		public override Guid Id { get { return FunctionId; } }

		protected override Expr EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expr[] args)
		{
			// The local lets args[0] be evaluated once. It then serves as both the container and
			// the source of its Info.
			var localTdcExpr = Expr.Variable(typeof(ITableDataContainer));
			Expr columnExpr = args[1].EnsureCastToString();
			Expr whereExpr = args[2].EnsureCastToString();
			// With three arguments the default is default(object), that is null. A fourth argument
			// is boxed to object.
			Expr defaultExpr = args.Length == 4 ? BindingUtils.EnsureObjectResult(args[3]) : new DefaultValueExpression(typeof(object));

			// TakeFirstRow means several matching rows do not fail the call; only the first row is
			// used.
			Expr resultContainer = ExpressionFactory.Property<DataQueryScalarResult>(
				DataContainerExpressions.TableDataContainer_ExecuteScalar(compileContext, localTdcExpr, ExpressionFactory.Property<ITableDataContainer>(localTdcExpr, q => q.Info), columnExpr, ScalarResultRowsBehavior.TakeFirstRow, whereExpr, defaultExpr)
				, tuple => tuple.Row);
			
			// The assignment must precede the query inside the block, because the query reads
			// localTdcExpr.
			return Expr.Block(new[] { localTdcExpr }, Expr.Assign(localTdcExpr, Expr.Convert(args[0], typeof(ITableDataContainer))), ValueAccessor.Expressions.GetFirst(resultContainer));
		}
	}
}
