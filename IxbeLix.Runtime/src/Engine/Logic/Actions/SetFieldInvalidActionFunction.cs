/*
 * Compiles a set-field-invalid action into a call to InvalidateLogic. The call receives the
 * action's own state element, looked up by ordinal in the current context, along with the target
 * field, an is-invalid flag field and a message, plus the scope, frame id and value stack from the
 * compile context. At run time the session state is asked to invalidate the target. The flag field
 * is set to true only when that request reports success. The compiled block always yields
 * TrueExpression.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;

    using Engine.Dependencies;
    using State;
    using State.Elements;
    using Compiler;

    using Repository;
    using Repository.Infos;

    internal class SetFieldInvalidActionFunction : Function
    {
        static readonly Guid FunctionId = FunctionIds.SetFieldInvalidActionFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var actionInfo = (ISetFieldInvalidActionInfo) targetInfo;

            // The element is looked up by the action's ordinal in the context container. It is
            // passed as actionElement and forwarded unchanged to InvalidateField.
            var targetElementExpr = StateContainer.Expressions.GetElement(compileContext.ContextExpr, actionInfo.ElementOrdinal);
            var targetFieldExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, actionInfo.TargetFieldEvalInfo, LogicInfoArgument.CollectionMemberSortValue);
            var targetIsInvalidExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, actionInfo.TargetIsInvalidFieldEvalInfo, LogicInfoArgument.TargetElement);
            var messageExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, actionInfo.MessageEvalInfo, LogicInfoArgument.Message);

            // InvalidateLogic returns void, so the block appends TrueExpression to give the action
            // its value.
            return Expression.Block(
                Expressions.Invalidate(
                    compileContext,
                    targetElementExpr, 
                    targetFieldExpr,
                    targetIsInvalidExpr,
                    messageExpr,
                    actionInfo.IsAutoRetractable),
                 TrueExpression);
        }

        public static void InvalidateLogic(
           IStateElement actionElement,
           IStateElement targetElement, 
           IStateElement isInvalidFieldElement, 
           string message, 
           bool isAutoRetractable, 
           DependencyScope scope, 
           long frameId, 
           IValueStack stack)
        {
            // When InvalidateField returns false, the flag element is left untouched and no value
            // is pushed through the scope.
            if(scope.Engine.SessionState.InvalidateField(
                actionElement, targetElement, message, isAutoRetractable, scope, frameId))
            {
                isInvalidFieldElement.SetValue(true, scope, frameId, stack);
            }
        }

        public static class Expressions
        {
            private static readonly MethodInfo _getInvalidateLogicMethodInfo;

            static Expressions()
            {
                // Binding the method group to this exact eight-argument delegate type resolves
                // InvalidateLogic's MethodInfo once, with no name-based reflection lookup.
                Action<IStateElement, IStateElement, IStateElement, string, bool, DependencyScope, long, IValueStack> 
                    invalidateLogicDelegate = InvalidateLogic;
                _getInvalidateLogicMethodInfo = invalidateLogicDelegate.Method;
            }

            /// <summary>
            /// isAutoRetractable is a compile-time bool, so it becomes a constant, while scope,
            /// frame id and value stack come from the compile context as live expressions.
            /// </summary>
            public static Expression Invalidate(FunctionCompileContext compileContext, Expression action, Expression target, Expression isInvalidField, Expression message, bool isAutoRetractable)
            {
                return ExpressionFactory.Call(
                    _getInvalidateLogicMethodInfo,
                    action,
                    target,
                    isInvalidField,
                    message,
                    Expression.Constant(isAutoRetractable),
                    compileContext.ScopeExpr,
                    compileContext.FrameIdExpr,
                    compileContext.ValueStackExpr);
            }
        }
    }
}
