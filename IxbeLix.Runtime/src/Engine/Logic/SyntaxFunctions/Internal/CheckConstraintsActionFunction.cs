/*
 * Compiles a check-constraints action into one expression block. At each run the block starts a
 * fresh message list. It adds the not-allowed message when no allow constraint holds, then adds
 * the message of each deny constraint that holds. Next it calls Invalidate, which joins the
 * messages and asks the session state to invalidate the target field, setting the is-invalid field
 * to true when that succeeds. The block always yields true, whatever the constraints found.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
	internal class CheckConstraintsActionFunction : Function
	{
		private static readonly Guid FunctionId = FunctionIds.CheckConstraintsActionFunction;

		public static class Expressions
		{
			private static readonly MethodInfo _getListAddMethodInfo;

			private static readonly MethodInfo _getInvalidateLogicMethodInfo;

			static Expressions()
			{
				// The delegate's target list is thrown away. Only the Add method is kept, so
				// ListAdd can call it on whatever list expression it is given.
				_getListAddMethodInfo = new Action<string>(new List<string>(0).Add).Method;
				// The delegate type's parameter order must match Invalidate's signature, or the
				// binding fails when the type is first used.
				_getInvalidateLogicMethodInfo = new Action<IStateElement, IStateElement, IStateElement, List<string>, bool, DependencyScope, long, IValueStack
					>(CheckConstraintsActionFunction.Invalidate).Method;
			}

			public static Expression ListAdd(Expression list, Expression value)
			{
				// The value is cast to string so the call matches Add(string) even when a message
				// expression has another type.
				return ExpressionFactory.Call(list, _getListAddMethodInfo, value.EnsureCastToString());
			}

			public static Expression InvalidateLogic(
				FunctionCompileContext compileContext,
				Expression action,
				Expression target,
				Expression isInvalidField,
				Expression messages,
				bool isAutoRetractable)
			{
				// The arguments follow Invalidate's parameter order, with the compile context's
				// scope, frame id and value stack last.
				return ExpressionFactory.Call(
					_getInvalidateLogicMethodInfo,
					action,
					target,
					isInvalidField,
					messages,
					Expression.Constant(isAutoRetractable),
					compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
			}
		}

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			ICheckConstraintsActionInfo info = (ICheckConstraintsActionInfo) targetInfo;

			Expression actionElementExpr = StateContainer.Expressions.GetElement(compileContext.ContextExpr, info.ElementOrdinal);

			Expression targetFieldExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, info.TargetFieldEvalInfo, LogicInfoArgument.TargetField);
			Expression isInvalidFieldExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, info.TargetIsInvalidFieldEvalInfo, LogicInfoArgument.IsInvalidField);

			// The list is a block-local variable, so each compiled action gets its own.
			ParameterExpression messagesExpr = Expression.Variable(typeof (List<string>));

			Func<Expression, Expression> getListAddExpr = msgExpr => Expressions.ListAdd(messagesExpr, msgExpr);

			// A new list is made on every run, so messages from an earlier check don't carry over
			// into the next.
			Expression resetListExpr = Expression.Assign(messagesExpr, Expression.New(typeof (List<string>)));

			Expression updateAllowConstraintsExpr = Expression.Empty();
			// Without allow constraints, no value counts as not allowed.
			if (info.AllowConstraints_HasMembers)
			{
				// The conditions are chained from false with short-circuit OrElse. For A and B
				// this gives (false || A) || B, and B is not evaluated once A holds.
				updateAllowConstraintsExpr = Function.FalseExpression;
				foreach (IFieldConstraintInfo constraint in info.AllowConstraints)
				{
					Expression conditionExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, constraint.EvalInfo, LogicInfoArgument.AllowConstraints);
					updateAllowConstraintsExpr = Expression.OrElse(updateAllowConstraintsExpr, conditionExpr.EnsureCastToBool());
				}
				Expression allowMsgExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, info.NotAllowedValueMessageEval, LogicInfoArgument.NotAllowedValueMessage);
				// The not-allowed message is built and added only when no allow condition held.
				updateAllowConstraintsExpr = Expression.Condition(updateAllowConstraintsExpr, Expression.Empty(), getListAddExpr(allowMsgExpr));
			}

			List<Expression> updateDenyConstraintsListExpr = new List<Expression>();
			// Each deny constraint whose condition holds adds its own message, so two matching
			// deny constraints add two messages.
			foreach (IFieldConstraintInfo constraint in info.DenyConstraints)
			{
				Expression conditionExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, constraint.EvalInfo, LogicInfoArgument.DenyConstraints);
				updateDenyConstraintsListExpr.Add(
					Expression.Condition(conditionExpr.EnsureCastToBool(), getListAddExpr(Expression.Constant(constraint.Message)), Expression.Empty()));
			}

			Expression invalidateLogicExpr = Expressions.InvalidateLogic(compileContext, actionElementExpr, targetFieldExpr, isInvalidFieldExpr, messagesExpr, info.IsAutoRetractable);

			// The order matters: the list must be reset before anything is added, and Invalidate
			// must run after all messages are collected.
			var expressions = new[]
			{
				resetListExpr,
				updateAllowConstraintsExpr,
				updateDenyConstraintsListExpr.Count > 0 ? Expression.Block(updateDenyConstraintsListExpr) : Expression.Empty(),
				invalidateLogicExpr,
				Function.TrueExpression,
			};

			// Expression.Block rejects an empty expression list, which is why an empty deny list
			// becomes Expression.Empty.
			return Expression.Block(new[] {messagesExpr}, expressions);
		}

		public static void Invalidate(IStateElement actionElement, IStateElement targetElement, IStateElement isInvalidFieldElement, List<string> messages,
			bool isAutoRetractable, DependencyScope scope, long frameId, IValueStack stack)
		{
			// With no messages the field counts as valid, and the is-invalid field is left
			// unchanged.
			if (messages.Count == 0)
			{
				return;
			}

			// For example, ["Not allowed", "Too big"] becomes "Not allowed, Too big".
			string message = string.Join(", ", messages);

			// The is-invalid field is set only when the session state reports that the field was
			// invalidated.
			if (scope.Engine.SessionState.InvalidateField(actionElement, targetElement, message, isAutoRetractable, scope, frameId))
			{
				isInvalidFieldElement.SetValue(true, scope, frameId, stack);
			}
		}
	}
}
