/*
 * Compiles an action that clears a field's invalid flag once the session state agrees to retract
 * the invalidation. The element to retract and a target are compiled, and the call to RetractLogic
 * is emitted with scope, frame id and value stack. The block yields TrueExpression as its result.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal sealed class RetractFieldInvalidActionFunction : Function
{
	private static class Expressions
	{
		private static readonly MethodInfo _getRetractLogic;

		static Expressions()
		{
			Action<IStateElement,  IStateElement,  DependencyScope,  long,  IValueStack> m0 = RetractLogic;
			MethodInfo methodInfo = (_getRetractLogic = m0.Method);
		}

		public static Expression Retract(FunctionCompileContext compileContext, Expression elementToRetract, Expression isInvalidField)
		{
			return ExpressionFactory.Call(_getRetractLogic, elementToRetract, isInvalidField, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
		}
	}

	public static Guid FunctionId = FunctionIds.RetractFieldInvalidActionFunction;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		IRetractFieldInvalidActionInfo retractEval = (IRetractFieldInvalidActionInfo)targetInfo;
		Expression stateElementToRetract = ExpressionBuilder.BuildFunctionArgument(compileContext, retractEval.ElementReferenceToRetractEvalInfo, LogicInfoArgument.FunctionArg_RetractFieldInvalidAction_ElementReferenceToRetract);
		// The target block evaluates the target field argument first and the is-invalid field
		// argument second. A block's value is its last expression, so RetractLogic receives the
		// is-invalid element and the target field's value is discarded.
		BlockExpression targetField = Expression.Block(ExpressionBuilder.BuildFunctionArgument(compileContext, retractEval.TargetFieldEvalInfo, LogicInfoArgument.FunctionArg_RetractFieldInvalidAction_TargetField), ExpressionBuilder.BuildFunctionArgument(compileContext, retractEval.TargetIsInvalidFieldEvalInfo, LogicInfoArgument.None));
		return Expression.Block(Expressions.Retract(compileContext, stateElementToRetract, targetField), TrueExpression);
	}

	public static void RetractLogic(IStateElement elementToRetract, IStateElement isInvalidField, DependencyScope scope, long frameId, IValueStack stack)
	{
		// The cast to BooleanElement requires the is-invalid argument to evaluate to a boolean
		// element. The flag is reset to false only when RetractFieldInvalidation returns true.
		if (scope.Engine.SessionState.RetractFieldInvalidation(elementToRetract, isInvalidField, scope, frameId))
		{
			((BooleanElement)isInvalidField).SetTypedValue(false, scope, frameId, stack);
		}
	}
}
