/*
 * Builds expression-tree calls to state element members (untyped and typed value access, default
 * values, assignment registration, container, entity id and element id) for compiled functions.
 * The static constructor takes method handles from dummy RootStateElement and IntegerElement
 * instances, mostly resolved against IStateElement or IAssignableElement. The typed get and set
 * handles are kept unresolved and are resolved per call against the closed StateElementBase type
 * the caller needs. Every builder passes the compile context's frame id expression, and most also
 * pass its scope and value stack expressions.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal static class StateElementExpressions
    {
        private static readonly MethodInfo _getValueMethodInfo;
        private static readonly MethodInfo _setValueMethodInfo;
        private static readonly MethodInfo _registerAssignmentFromExternalResultMethodInfo;
        private static readonly MethodInfo _trySetDefaultValueMethodInfo;
        private static readonly MethodInfo _getTypedValueMethodInfo;
        private static readonly MethodInfo _setTypedValueMethodInfo;
        private static readonly PropertyInfo _containerPropertyInfo;
        private static readonly MethodInfo _getEntityIdFromElementMethodInfo;
        private static readonly MethodInfo _toElementIdMethodInfo;

        static StateElementExpressions()
        {
            // Both instances come from parameterless constructors and serve only as delegate
            // targets; none of their methods run here.
            var rootElement = new RootStateElement();
            var primitiveElement = new IntegerElement();

            Type stateElementType = typeof(IStateElement);
            Type assignableElementType = typeof (IAssignableElement);

            _getValueMethodInfo = new Func<DependencyScope, long, IValueStack, object>(rootElement.GetValue).Method.GetInterfaceDefinition(stateElementType);
            _setValueMethodInfo = new Action<object, DependencyScope, long, IValueStack>(rootElement.SetValue).Method.GetInterfaceDefinition(stateElementType);
            _registerAssignmentFromExternalResultMethodInfo = new Action<DependencyScope, long>(primitiveElement.RegisterAssignmentFromExternalResult).Method.GetInterfaceDefinition(assignableElementType);
            _trySetDefaultValueMethodInfo = new Action<Func<object>, DependencyScope, long, IValueStack>(rootElement.TrySetDefaultValue).Method.GetInterfaceDefinition(stateElementType);
            // Taken from IntegerElement, that is from StateElementBase<long?>, and left
            // unresolved. The typed builders below re-resolve them for the actual value type.
            _getTypedValueMethodInfo = new Func<DependencyScope, long, IValueStack, long?>(primitiveElement.GetTypedValue).Method;
            _setTypedValueMethodInfo = new Action<long?, DependencyScope, long, IValueStack>(primitiveElement.SetTypedValue).Method;
            // The inline lambda is only inspected: its body yields the Container PropertyInfo once
            // any conversion node is stripped.
            _containerPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<IStateElement, StateContainer>>)(e => e.Container)).Body)).Member;
            _getEntityIdFromElementMethodInfo = new Func<DependencyScope, long, IValueStack, string>(rootElement.GetEntityId).Method.GetInterfaceDefinition(stateElementType);
            _toElementIdMethodInfo = new Func<string>(rootElement.GetElementId).Method.GetInterfaceDefinition(stateElementType);
        }

        public static Expression GetValue(FunctionCompileContext compileContext, Expression element)
        {
            return element.Call(_getValueMethodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
        }

        public static Expression GetTypedValue(FunctionCompileContext compileContext, Expression scope, Expression element, Type type)
        {
            // For example, type long? closes StateElementBase<> to StateElementBase<long?>, and
            // the typed getter is resolved on that type. The element expression is then converted
            // to it so the call binds.
            Type closedPrimitiveElement = typeof (StateElementBase<>).MakeGenericType(type);
            var methodInfo = _getTypedValueMethodInfo.GetInterfaceDefinition(closedPrimitiveElement);
            // This overload uses the caller's scope expression instead of the compile context's
            // scope.
            return
                Expression.Convert(element, closedPrimitiveElement)
                          .Call(methodInfo, scope, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
        }

        public static Expression GetTypedValue(FunctionCompileContext compileContext, IValueInfo fieldInfo, Expression contextExpr)
        {
            // The element is fetched from the context container by the field's ordinal, and its
            // CLR type comes from the field's data type via ToCLRType with true as the second
            // argument.
            var element = StateContainer.Expressions.GetElement(contextExpr, fieldInfo.ElementOrdinal);
            Type type = TypeUtils.ToCLRType(fieldInfo.DataType, true);
            Type closedPrimitiveElement = typeof(StateElementBase<>).MakeGenericType(type);
            var methodInfo = _getTypedValueMethodInfo.GetInterfaceDefinition(closedPrimitiveElement);
            return
                Expression.Convert(element, closedPrimitiveElement)
                    .Call(methodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);   
        }

        public static Expression SetValue(FunctionCompileContext compileContext, Expression element, Expression value)
        {
            return
                element.Call(
                    _setValueMethodInfo,
                    value.EnsureObjectResult(),
                    compileContext.ScopeExpr,
                    compileContext.FrameIdExpr,
                    compileContext.ValueStackExpr);
        }

        public static Expression SetTypedValue(FunctionCompileContext compileContext, Expression element, Expression value)
        {
            // The method is resolved against the element expression's own static type, so that
            // expression must already be typed as the closed element type. The value is passed
            // without conversion and must match that type's typed setter.
            var methodInfo = _setTypedValueMethodInfo.GetInterfaceDefinition(element.Type);
            return element.Call(methodInfo, value, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
        }

        public static Expression RegisterAssignmentFromExternalResult(FunctionCompileContext compileContext, Expression assignableElement)
        {
            // The element is converted to IAssignableElement first, because the cached handle
            // belongs to that interface.
            return
                Expression.Convert(assignableElement, typeof (IAssignableElement)).Call(
                    _registerAssignmentFromExternalResultMethodInfo,
                    compileContext.ScopeExpr,
                    compileContext.FrameIdExpr);
        }

        public static Expression TrySetDefaultValue(FunctionCompileContext compileContext, Expression element, Expression getValue)
        {
            return element.Call(_trySetDefaultValueMethodInfo, getValue, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
        }

        public static Expression Container(Expression element)
        {
            return element.Property(_containerPropertyInfo);
        }

        public static Expression GetEntityIdFromElement(FunctionCompileContext compileContext, Expression element)
        {
            // Converted to IStateElement so the interface method handle binds whatever the element
            // expression's static type is.
            return Expression.Convert(element, typeof(IStateElement)).Call(
                    _getEntityIdFromElementMethodInfo,
                    compileContext.ScopeExpr,
                    compileContext.FrameIdExpr,
                    compileContext.ValueStackExpr);
        }

        public static Expression ToElementId(Expression element)
        {
            return Expression.Convert(element, typeof(IStateElement)).Call(_toElementIdMethodInfo);
        }
    }
}
