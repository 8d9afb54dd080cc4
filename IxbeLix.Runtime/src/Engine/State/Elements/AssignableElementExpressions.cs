/*
 * Caches the IAssignableElement method handles for beginning and ending an assignment dependency,
 * and builds expression-tree calls to them for compiled functions. Both builders pass the compile
 * context's scope and frame id expressions as the trailing arguments.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal static class AssignableElementExpressions
    {
        private static readonly MethodInfo _beginAssignmentDependencyMethodInfo;
        private static readonly MethodInfo _endAssignmentDependencyMethodInfo;

        static AssignableElementExpressions()
        {
            Type assignableElementType = typeof(IAssignableElement);
            // This IntegerElement is only a delegate target. Its methods are never run here; the
            // delegates exist only to expose their MethodInfo, which is then resolved against the
            // interface type.
            IntegerElement primitiveOfNumericType = new IntegerElement();
            _beginAssignmentDependencyMethodInfo = new Action<Dependencies.DependencyScope, long>(primitiveOfNumericType.BeginAssignmentDependency).Method.GetInterfaceDefinition(assignableElementType);
            _endAssignmentDependencyMethodInfo = new Action<object, Dependencies.DependencyScope, long>(primitiveOfNumericType.EndAssignmentDependency).Method.GetInterfaceDefinition(assignableElementType);
        }

        public static Expression BeginAssignmentDependency(FunctionCompileContext compileContext, Expression assignableElement)
        {
            return assignableElement.Call(_beginAssignmentDependencyMethodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr);
        }

        public static Expression EndAssignmentDependency(FunctionCompileContext compileContext, Expression assignableElement, Expression value)
        {
            // The resolved method's first parameter is object, so the value expression goes
            // through EnsureObjectResult before it is passed.
            return assignableElement.Call(_endAssignmentDependencyMethodInfo, value.EnsureObjectResult(),compileContext.ScopeExpr, compileContext.FrameIdExpr);
        }
    }
}
