/*
 * Holds cached reflection handles for IExecutableElement members and builds expression-tree nodes
 * that call or read them on an element expression. The static constructor resolves every handle
 * once. The public builders then combine an element expression with the compile context's scope,
 * frame id and value stack expressions, in the order the cached method signatures expect.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal static class ExecutableElementExpressions
    {
        private static readonly MethodInfo _getStoreConditionalResultMethodInfo;
        private static readonly MethodInfo _getCanExecuteMethodInfo;
        private static readonly PropertyInfo _containerPropertyInfo;
        private static readonly PropertyInfo _executableInfoPropertyInfo;

        static ExecutableElementExpressions()
        {
            // Built with the parameterless constructor, so its fields stay null; it only serves as
            // a delegate target and is never executed.
            var executableElement = new RootStateElement();

            Type executableElemenetType = typeof(IExecutableElement);

            _getStoreConditionalResultMethodInfo = new Action<bool, Dependencies.DependencyScope, long, IValueStack>(executableElement.StoreConditionResult).Method.GetInterfaceDefinition(executableElemenetType);
            _getCanExecuteMethodInfo = new Func<Dependencies.DependencyScope, bool>(executableElement.CanExecute).Method.GetInterfaceDefinition(executableElemenetType);
            // The two lambdas are never compiled or run; their bodies are inspected to get the
            // PropertyInfo of Container and ExecutableInfo.
            Expression<Func<IExecutableElement, StateContainer>> exprSC = e => e.Container;
            Expression<Func<IExecutableElement, IExecutableInfo>> exprIEI = e => e.ExecutableInfo;
            // UnwrapConversionExpression strips any conversion node around the member access, so
            // the cast to MemberExpression sees the property read itself.
            _containerPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(exprSC.Body)).Member;
            _executableInfoPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(exprIEI.Body)).Member;
        }

        /// <summary>
        /// Arguments follow the cached signature (bool result, scope, frame id, value stack), so
        /// the result expression must be of type bool.
        /// </summary>
        public static Expression StoreConditionResult(FunctionCompileContext compileContext, Expression element, Expression result)
        {
            return element.Call(
                _getStoreConditionalResultMethodInfo,
                result,
                compileContext.ScopeExpr,
                compileContext.FrameIdExpr,
                compileContext.ValueStackExpr);
        }

        public static Expression Container(Expression element)
        {
            return element.Property(_containerPropertyInfo);
        }

        public static Expression ExecutableInfo(Expression element)
        {
            return element.Property(_executableInfoPropertyInfo);
        }

        /// <summary>
        /// Unlike the other call builders, CanExecute takes only the scope; the frame id and value
        /// stack are not passed.
        /// </summary>
        public static Expression CanExecute(FunctionCompileContext compileContext, Expression element)
        {
            return element.Call(_getCanExecuteMethodInfo, compileContext.ScopeExpr);
        }

    }

}
