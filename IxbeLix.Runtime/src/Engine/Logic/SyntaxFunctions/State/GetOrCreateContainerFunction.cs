/*
 * Compiles access to the child container under a field of the current context, creating it if
 * needed with a null initial value. It also compiles the element lookup used when the result is an
 * assignment target.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.State
{
	internal class GetOrCreateContainerFunction : Function
	{
		private static readonly Guid FunctionId = FunctionIds.GetOrCreateContainerFunction;
		public override Guid Id => FunctionId;

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var valueEvalInfo = targetInfo as IValueEvalInfo;
			// A non-value info must be an IFieldInfo, or the cast throws InvalidCastException.
			var fieldInfo = valueEvalInfo != null ? valueEvalInfo.ValueInfo : (IFieldInfo)targetInfo;

			return StateContainer.Expressions.GetOrCreateChildContainer(compileContext, fieldInfo, Expression.Default(typeof(object)));
		}

		public override Expression BuildAssignmentTargetExpressionTree(IEvalInfo targetInfo, FunctionCompileContext compileContext)
		{
			// This is the same builder as in GetFieldValueFunction: element ordinal for value eval
			// infos, a registered-info lookup otherwise, passed to InstrumentFunction.
			Func<IInfo, FunctionCompileContext, Expression> buildGetElementExpr =
				(info, cc) => info is IValueEvalInfo
					? StateContainer.Expressions.GetElement(cc.ContextExpr, ((IValueEvalInfo)info).ValueInfo.ElementOrdinal)
					: StateContainer.Expressions.GetElementByIInfo(cc.ContextExpr, cc.RegisterConstant(info));
			var result = buildGetElementExpr;
			return ExpressionBuilder.InstrumentFunction(compileContext, targetInfo, GetType(), result);
		}
	}
}
