/*
 * Compiles a call that evaluates expression text supplied at run time. BuildExpression converts
 * the function's first argument to a string and emits a call to DynamicEvaluateToObject, passing
 * the current container, scope, value stack, frame id and this eval info's id. At run time that
 * method asks the engine's DelegateCache for a delegate for that text and container info, then
 * invokes it and returns the result as object.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
    internal class EvalFunction : Function
    {
        public static Guid FunctionId = EvalFunctionBuilder.FunctionId;

        private static class Expressions
        {
            private static readonly MethodInfo _dynamicEvaluateMethodInfo =
                new Func<StateContainer, DependencyScope, IValueStack, long, int, string,
                    object>(DynamicEvaluateToObject).Method;

            public static Expression GetDynamicEvaluateExpression(FunctionCompileContext compileContext, int evalInfoId,
                                                                  Expression textExpressionExpr)
            {
                // The argument order matches DynamicEvaluateToObject's parameters, which put the
                // value stack before the frame id; the evaluation delegate itself takes those two
                // the other way round.
                return ExpressionFactory.Call(_dynamicEvaluateMethodInfo,
                                              new[]
                                                  {
                                                      compileContext.ContextExpr, compileContext.ScopeExpr,
                                                      compileContext.ValueStackExpr, compileContext.FrameIdExpr, Expression.Constant(evalInfoId),
                                                      textExpressionExpr
                                                  });
            }
        }

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
        {
            FunctionEvalInfo functionInfo = (FunctionEvalInfo) info;

            // Only the first argument is used; it is forced to string because it is the text to be
            // evaluated.
            Expression textExpressionExpr =
                ExpressionBuilder.BuildFunctionArgument(compileContext, functionInfo.Arguments[0], 0)
                    .EnsureCastToString()
                ;
            return EvalFunction.Expressions.GetDynamicEvaluateExpression(compileContext, functionInfo.InfoId,
                                                                         textExpressionExpr).EnsureObjectResult(); ;
        }

        /// <summary>
        /// The delegate is requested on every call, using the container's ContainerInfo, the eval
        /// info id and the text. It then runs against the same container, scope, frame and stack
        /// the caller is using.
        /// </summary>
        public static object DynamicEvaluateToObject(StateContainer container, DependencyScope scope,
                                              IValueStack valueStack, long frameId,int evalInfoId, string expressionText)
        {
            EvaluationDelegate<object> expressionFunc = scope.Engine.DelegateCache
                .GetEvalFunctionDelegate(container.ContainerInfo, evalInfoId, expressionText,
                                         scope.Engine, frameId);
            return expressionFunc(container, scope, frameId, valueStack);
        }
    }
}
