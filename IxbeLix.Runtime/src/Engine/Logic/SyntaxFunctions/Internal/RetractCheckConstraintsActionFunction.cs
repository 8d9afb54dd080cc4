/*
 * Compiles an action that withdraws an invalidation from an element. Both arguments are compiled
 * to state elements and passed, with scope, frame id and stack, to RetractLogic. The block then
 * yields TrueExpression as the action's result.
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

internal sealed class RetractCheckConstraintsActionFunction : Function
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

	public static Guid FunctionId = FunctionIds.RetractCheckConstraintsActionFunction;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		IRetractCheckConstraintsActionInfo retractEvalInfo = (IRetractCheckConstraintsActionInfo)targetInfo;
		// Unlike RetractFieldInvalidActionFunction, these arguments are compiled without a
		// LogicInfoArgument tag.
		Expression stateElementToRetract = ExpressionBuilder.BuildFunctionArgument(compileContext, retractEvalInfo.ElementReferenceToRetractEvalInfo);
		Expression targetIsInvalidField = ExpressionBuilder.BuildFunctionArgument(compileContext, retractEvalInfo.TargetIsInvalidFieldEvalInfo);
		return Expression.Block(Expressions.Retract(compileContext, stateElementToRetract, targetIsInvalidField), TrueExpression);
	}

	public static void RetractLogic(IStateElement elementToRetract, IStateElement isInvalidField, DependencyScope scope, long frameId, IValueStack stack)
	{
		// The session state decides whether the retraction applies. Only when it returns true is
		// the is-invalid field reset to false; a declined retraction leaves the flag as it was.
		if (scope.Engine.SessionState.RetractFieldInvalidation(elementToRetract, isInvalidField, scope, frameId))
		{
			// The value is written through IStateElement's general SetValue, with no cast to a
			// boolean element.
			isInvalidField.SetValue(false, scope, frameId, stack);
		}
	}
}
