/*
 * Compiles an action that retracts a single-fire notification. The element reference argument is
 * compiled and handed to SessionState's expression helper, and the block then yields
 * TrueExpression, so the action's value does not depend on the retraction.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class RetractNotificationFunction : Function
{
	public static Guid FunctionId = IxbeLix.Repository.Infos.FunctionIds.RetractNotificationActionFunction;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		IEvalInfo elementReferenceToRetractEval = ((IRetractNotificationActionInfo)targetInfo).ElementReferenceToRetractEvalInfo;
		Expression stateElementToRetract = ExpressionBuilder.BuildFunctionArgument(compileContext, elementReferenceToRetractEval);
		return Expression.Block(SessionState.Expressions.RetractSingleFireNotification(compileContext, stateElementToRetract), TrueExpression);
	}
}
