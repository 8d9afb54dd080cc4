/*
 * Compiles a read-object step into a block that evaluates the source object once and stores it in
 * a compile-context local under the info's context key. It then runs either the null actions or
 * the not-null actions, depending on whether the stored value equals the default of its type.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal class ReadObjectEvalFunction : Function
	{
		public static Guid FunctionId = FunctionIds.ReadObjectFunction;
		public override Guid Id => FunctionId;

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var readInfo = (IReadObjectEvalInfo)targetInfo;

			var sourceObjectExpression = ExpressionBuilder.BuildFunctionArgument(compileContext, readInfo.SourceObjectEval, LogicInfoArgument.Object);

			var notNullActions =
				readInfo.NotNullActions.Select(info =>
					ExpressionBuilder.BuildFunctionArgument(compileContext, info, LogicInfoArgument.ReadObjectAction));

			var nullActions =
				readInfo.NullActions.Select(info =>
					ExpressionBuilder.BuildFunctionArgument(compileContext, info, LogicInfoArgument.ReadObjectNullAction));

			// The Select queries above are lazy and only run when Expression.Block enumerates them
			// below, so the actions are compiled after this key has been declared.
			var contextStackValueAssignment = compileContext.DeclareAndAssignLocal(readInfo.ContextStackKey, sourceObjectExpression);

			// The trailing Expression.Empty keeps each block non-empty even with no actions. It
			// also gives both branches type void, which Expression.Condition needs.
			var notNullActionsBlock = Expression.Block(notNullActions.Concat(new DefaultExpression[]{Expression.Empty()}));

			var nullActionsBlock = Expression.Block(nullActions.Concat(new DefaultExpression[] { Expression.Empty() }));
			var contextStackValue = compileContext.Lookup(readInfo.ContextStackKey);

			return Expression.Block(contextStackValueAssignment, Expression.Condition(
				new EqualToExpression(contextStackValue, Expression.Default(contextStackValue.Type)), nullActionsBlock, notNullActionsBlock));
		}
	}
}
