/*
 * Compiles a context-value expression. The context argument is evaluated, cast to StateContainer
 * and stored in a local named "contextContainer". The value argument is then built with that local
 * as its new context. When the container is null, the expression throws instead of reading the
 * value. BuildExpression produces the read form. BuildAssignmentTargetExpressionTree produces the
 * same shape as an assignment target, wrapped by InstrumentFunction.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal {
	internal class ContextValueFunction : Function {
		public static class Expressions {
			private static readonly MethodInfo _throwEntityExpressionIsNullMethodInfo;

			static Expressions() {
				// The generic definition is taken from a delegate closed over object, so
				// ThrowEntityExpressionIsNullException can close it again over any value type.
				_throwEntityExpressionIsNullMethodInfo = new Func<string, string, object>(ContextValueFunction.ThrowEntityExpressionIsNull<object>).Method.GetGenericMethodDefinition();
			}

			public static Expression ThrowEntityExpressionIsNullException(string contextExpression, string valueExpression, Type type) {
				// Closing the method over the value's type gives the throw branch the same type as
				// the value branch, as Expression.Condition requires. The source texts are
				// embedded as constants for the error message.
				return ExpressionFactory.Call(_throwEntityExpressionIsNullMethodInfo.MakeGenericMethod(type), Expression.Constant(contextExpression), Expression.Constant(valueExpression));
			}
		}

		public static Guid FunctionId = ContextFunctionBuilder.FunctionId;

		public override Guid Id {
			get { return FunctionId; }
		}

		public override Expression BuildAssignmentTargetExpressionTree(IEvalInfo targetInfo, FunctionCompileContext compileContext) {
			// The lambda is handed to InstrumentFunction, which supplies the info and context it
			// compiles with.
			Func<IInfo, FunctionCompileContext, Expression> compileExpression = (incomingInfo, incomingContext) => {
				IContextValueEvalInfo info = (IContextValueEvalInfo) incomingInfo;

				IEvalInfo contextArg = info.ContextArg;
				IEvalInfo valueArg = info.ValueArg;

				Expression contextExpr = ExpressionBuilder.BuildFunctionArgument(incomingContext, contextArg, LogicInfoArgument.ContextArg).EnsureCastTo(typeof(StateContainer));
				// The local must be declared before the value argument is built, because that
				// argument reads it as its context.
				StackValueExpression contextContainerExpr = incomingContext.DeclareLocal("contextContainer", typeof(StateContainer));

				var valueExpr = ExpressionBuilder.BuildFunctionArgumentAssignmentTargetWithNewContext(incomingContext, valueArg, LogicInfoArgument.ValueArgNewContext, contextContainerExpr);

				// The assignment comes first in the block, so both the null test and the value
				// read see the evaluated container.
				return Expression.Block(
					incomingContext.Assign("contextContainer", contextExpr),
					Expression.Condition(
						ExpressionFactory.IsNull(contextContainerExpr),
						Expressions.ThrowEntityExpressionIsNullException(contextArg.ExpressionSyntax, valueArg.ExpressionSyntax, valueExpr.Type),
						valueExpr));
			};

			return ExpressionBuilder.InstrumentFunction(compileContext, targetInfo, GetType(), compileExpression);
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
			IContextValueEvalInfo info = (IContextValueEvalInfo) targetInfo;

			IEvalInfo contextArg = info.ContextArg;
			IEvalInfo valueArg = info.ValueArg;
			
			Expression contextExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, contextArg, LogicInfoArgument.ContextArg).EnsureCastTo(typeof(StateContainer));
			// The name "contextContainer" here must match the name used in the Assign call at the
			// end of the method.
			StackValueExpression contextContainerExpr = compileContext.DeclareLocal("contextContainer", typeof(StateContainer));

			var valueExpr = ExpressionBuilder.BuildFunctionArgumentWithNewContext(compileContext, valueArg, LogicInfoArgument.ValueArgNewContext, contextContainerExpr);
			
			return Expression.Block(
				compileContext.Assign("contextContainer", contextExpr),
				Expression.Condition(
					ExpressionFactory.IsNull(contextContainerExpr), 
					Expressions.ThrowEntityExpressionIsNullException(contextArg.ExpressionSyntax, valueArg.ExpressionSyntax, valueExpr.Type),
					valueExpr));
		}

		/// <summary>
		/// Never returns. TResult exists only so a call can stand in a typed conditional branch.
		/// </summary>
		public static TResult ThrowEntityExpressionIsNull<TResult>(string contextExpression, string valueExpression) {

			// A context written exactly as "_parentContainer" gets a parent-context exception. Any
			// other context text gets the general null-entity exception.
			if (contextExpression == "_parentContainer") {
				throw EngineExceptionFactory.CannotAccessParentContext(valueExpression);

			}
			throw EngineExceptionFactory.EntityExpressionIsNull(contextExpression, valueExpression);
		}
	}
}
