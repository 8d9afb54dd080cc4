/*
 * Compiles a try-set-default action; targetInfo must be an ITrySetDefaultValueActionInfo, or the
 * cast throws. Its target becomes an assignment target, and its value is wrapped in a
 * parameterless Func<object> lambda, so the value expression runs only if
 * StateElementExpressions.TrySetDefaultValue invokes it. A missing ValueEvalInfo yields a null
 * object. The block returns TrueExpression after the set attempt.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
	internal class TrySetDefaultValueFunction : Function
	{
		private static readonly Guid FunctionId = FunctionIds.TrySetDefaultValueFunction;
		public override Guid Id => FunctionId;

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var trySetDefaultValueActionInfo = (ITrySetDefaultValueActionInfo) targetInfo;
			var targetExpression = ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(compileContext, trySetDefaultValueActionInfo.TargetEvalInfo);
			var getDefaultValueLambdaExpression = Expression.Lambda<Func<object>>(
				BindingUtils.EnsureObjectResult(trySetDefaultValueActionInfo.ValueEvalInfo == null ? Expression.Default(typeof(object)) : ExpressionBuilder.BuildFunctionArgument(compileContext, trySetDefaultValueActionInfo.ValueEvalInfo)),
				new ParameterExpression[]{});
			
			return Expression.Block(
				StateElementExpressions.TrySetDefaultValue(compileContext, targetExpression, getDefaultValueLambdaExpression), TrueExpression );
		}
	}
}
