/*
 * Compiles reads of a field's typed value from the current context container. For assignments, it
 * also compiles the expression that locates the element to write.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.State
{
	internal class GetFieldValueFunction : Function
	{
		public static Guid FunctionId = FunctionIds.GetFieldValueFunction;
		public override Guid Id => FunctionId;

		public override Expression BuildAssignmentTargetExpressionTree(IEvalInfo targetInfo, FunctionCompileContext compileContext)
		{
			// Value eval infos are resolved by element ordinal. Any other info is registered as a
			// constant and looked up with GetElementByIInfo. The builder is handed to
			// InstrumentFunction rather than run here.
			Func<IInfo, FunctionCompileContext, Expression> buildGetElementExpr =
				(info, cc) => info is IValueEvalInfo
					? StateContainer.Expressions.GetElement(cc.ContextExpr, ((IValueEvalInfo) info).ValueInfo.ElementOrdinal)
					: StateContainer.Expressions.GetElementByIInfo(cc.ContextExpr, cc.RegisterConstant(info));
			var result = buildGetElementExpr;
			return ExpressionBuilder.InstrumentFunction(compileContext, targetInfo, GetType(), result);
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			// If GetFieldValue, gather arguments directly from field info.
			var valueEvalInfo = targetInfo as IValueEvalInfo;
			// Anything that is not a value eval info must be an IFieldInfo, or the cast throws
			// InvalidCastException.
			IValueInfo fieldInfo = valueEvalInfo != null ? valueEvalInfo.ValueInfo : (IFieldInfo)targetInfo;

			Expression getFieldValueExpr = null;
			// When the context expression is not a StateContainer or a subtype, no read is built
			// and null is returned.
			if (typeof(StateContainer).IsAssignableFrom(compileContext.ContextExpr.Type))
			{
				getFieldValueExpr = StateElementExpressions.GetTypedValue(compileContext, fieldInfo, compileContext.ContextExpr);
			}

			return getFieldValueExpr;
		}
	}
}
