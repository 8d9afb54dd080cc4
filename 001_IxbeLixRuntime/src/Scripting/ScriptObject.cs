namespace IxbeLix.Runtime.Scripting
{
    using System;
    using System.Dynamic;
    using System.Linq;
    using System.Linq.Expressions;

    using IxbeLix.Runtime.Engine.Compiler;
    using IxbeLix.Runtime.Engine.ImplicitCasting;
    using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;

    #region Helpers

    /// <summary>
    /// Helper to allow for creation of new object instances through script.
    /// </summary>
    internal class CreateInstanceHelper : IDynamicMetaObjectProvider
    {
        public CreateInstanceHelper()
        {
        }

        public DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new _MetaObject(parameter, this);
        }

        private class _MetaObject : DynamicMetaObject
        {
            public _MetaObject(Expression expr, CreateInstanceHelper obj)
                : base(expr, BindingRestrictions.Empty, obj)
            {
            }

            public override DynamicMetaObject BindInvoke(InvokeBinder binder, DynamicMetaObject[] args)
            {
                // args[1] is read as the type name, and any arguments after it are passed on as
                // constructor arguments.
                var LimitExpression = BindingUtils.GetLimitExpression(args[1]);
                var newArgs = Expression.NewArrayInit(typeof(object), args.Skip(2).Select(arg => BindingUtils.EnsureObjectResult(arg.Expression)));
                var newExpression = TypeUtils.Expressions.CreateInstanceFromTypeName(LimitExpression, newArgs);
                // The binding is cached only for the same type name value, so a different name
                // binds again.
                var restrictions = BindingRestrictions.GetExpressionRestriction(new EqualToExpression(LimitExpression, Expression.Constant(args[1].Value)));
                return new DynamicMetaObject(newExpression, restrictions);
            }
        }
    }

    /// <summary>
    /// Helper to allow support for interacting with static objects while under script.
    /// </summary>
    internal class StaticInteropHelper : IDynamicMetaObjectProvider
    {
        public StaticInteropHelper(Type type)
        {
            TargetType = type;
        }

        public Type TargetType { get; private set; }

        public DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new SIHMetaObject(parameter, this);
        }

        private class SIHMetaObject : MetaObjectBase
        {
            /// <summary>
            /// The restriction matches on both the helper type and its TargetType, so a rule cached
            /// for Math is not reused for DateTime.
            /// </summary>
            public SIHMetaObject(Expression expr, StaticInteropHelper obj)
                : base(expr,
                    BindingRestrictions.GetExpressionRestriction(
                        Expression.AndAlso(
                            Expression.TypeIs(expr, typeof(StaticInteropHelper)),
                            new EqualToExpression(
                                ExpressionFactory.Property<StaticInteropHelper>(Expression.Convert(expr, typeof(StaticInteropHelper)), sih => sih.TargetType),
                                Expression.Constant(obj.TargetType))
                            )
                        ),
                    obj)
            {
            }

            public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
            {
                // Public static fields are tried first, then static property getters; First throws
                // when neither exists.
                var fi = (Value as StaticInteropHelper).TargetType.GetField(binder.Name);
                if (fi != null)
                    return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Field(null, fi).EnsureCastTo(fi.FieldType)), this.Restrictions);
                else
                {
                    var method = TypeUtils.GetPublicStaticMethods((Value as StaticInteropHelper).TargetType, string.Format("get_{0}", binder.Name)).First();
                    return new DynamicMetaObject(BindingUtils.EnsureObjectResult(ExpressionFactory.Call(method).EnsureCastTo(method.ReturnType)), this.Restrictions);
                }
            }

            public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
            {
                var expr = BindingUtils.EnsureObjectResult(TypeUtils.CallStaticMethod((Value as StaticInteropHelper).TargetType, string.Format("set_{0}", binder.Name), value.Expression));
                var restrictions = this.Restrictions.Merge(value.Restrictions);
                restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(value));
                return new DynamicMetaObject(expr, restrictions);
            }

            public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
            {
                Type targetType = (Value as StaticInteropHelper).TargetType;
                // Method names match without regard to case; when no overload fits, binding falls
                // back to the C# runtime binder.
                var methodInfo = TypeUtils.SelectBestMethodMatch(args.Select(arg => arg.LimitType).ToArray(), targetType.GetMethods().Where(m => m.IsStatic && m.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant()).ToArray());
                if (methodInfo == null)
                    return BindingUtils.InvokeStaticMethodWithCSharpBinder(targetType, binder.Name, args);


                var expression = BindingUtils.EnsureObjectResult(TypeUtils.CallMethod(methodInfo, null, args.Select(arg => BindingUtils.GetLimitExpression(arg)).ToArray()));

                var restrictions = this.Restrictions.Merge(BindingRestrictions.Combine(args));
                // A type restriction per argument makes a call with different argument types bind
                // again instead of reusing a mismatched overload.
                Array.ForEach(args, arg => restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(arg)));

                return new DynamicMetaObject(expression, restrictions);
            }
        }
    }

    #endregion Helpers

    /// <summary>
    /// Base class for all interop objects universally implementing the default logic of invoking engine operations on the interop value.
    /// </summary>
    [System.Reflection.Obfuscation]
    internal class InteropMetaObject : DynamicMetaObject
    {
        public InteropMetaObject(Expression expr, object value)
            : base(expr, BindingUtils.GetTypeRestriction(expr, value.GetType(), value), value)
        {
        }

        public InteropMetaObject(Expression expr, BindingRestrictions restrictions, object value)
            : base(expr, restrictions, value)
        {
        }

        public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
        {
            // Class returns the full type name of the interop value and takes priority over any
            // real member named Class.
            if (binder.Name == "Class")
            {
                return new DynamicMetaObject(
                   ExpressionFactory.Call(Expression, typeof(object).GetMethod("GetType")).Property("FullName"), Restrictions);
            }

            var method = Value.GetType().GetMethod(string.Format("get_{0}", binder.Name));
            if (method == null)
            {
                // A missing getter does not fail at bind time; the bound expression throws when it
                // runs.
                return new DynamicMetaObject
                (
                    BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesUnableToResolveGetterForMemberOnType(binder.Name, Value.GetType().FullName)))),
                   Restrictions
                );
            }

            return new DynamicMetaObject(BindingUtils.EnsureObjectResult(ExpressionFactory.Call(BindingUtils.GetLimitExpression(this), method).EnsureCastTo(method.ReturnType)), Restrictions);
        }

        public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
        {
            var method = Value.GetType().GetMethod(string.Format("set_{0}", binder.Name));
            if (method == null)
            {
                return new DynamicMetaObject
                (
                    BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesUnableToResolveSetterForMemberOnType(binder.Name, Value.GetType().FullName)))),
                   Restrictions
                );
            }

            var restrictions = Restrictions.Merge(value.Restrictions);
            // A null value cannot carry a type restriction, so the rule is limited to the
            // expression being null.
            if (TypeHelpers.IsNullValue(value))
                restrictions = restrictions.Merge(BindingUtils.GetNullableExpressionRestriction(value.Expression));
            else
                restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(value));

            return new DynamicMetaObject(BindingUtils.EnsureObjectResult(ExpressionFactory.Call(BindingUtils.GetLimitExpression(this), method, value.Expression.EnsureCastTo(method.GetParameters()[0].ParameterType))), restrictions);
        }

        protected virtual Expression CastImplicitlyToNumeric(Expression operand)
        {
            return operand;
        }

        public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
        {
            var argInfos = new Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[2];
            var args = new Expression[2];

            argInfos[0] = Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null);
            // The numeric cast is applied only when the two operand types differ; same-typed
            // operands go to the C# binder unchanged.
            args[0] = LimitType != arg.LimitType ? CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)) : BindingUtils.GetLimitExpression(this);

            argInfos[1] = Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null);
            args[1] = arg.LimitType != LimitType ? CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(arg)) : BindingUtils.GetLimitExpression(arg);

            var expr = Expression.Dynamic(Microsoft.CSharp.RuntimeBinder.Binder.BinaryOperation(Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.ResultDiscarded, binder.Operation, LimitType, argInfos), typeof(object), args);
            var restrictions = BindingUtils.GetTypeRestriction(this);
            // A null argument is restricted on nullness, because it has no runtime type to check.
            restrictions = restrictions.Merge(TypeHelpers.IsNullValue(arg) ? BindingRestrictions.GetExpressionRestriction(ExpressionFactory.IsNull(arg.Expression)) : BindingUtils.GetTypeRestriction(arg));
            return new DynamicMetaObject(expr, restrictions);
        }

        public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
        {
            var methodInfo = TypeUtils.SelectBestMethodMatch(args.Select(arg => arg.LimitType).ToArray(), LimitType.GetMethods().Where(m => m.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant()).ToArray());
            if (methodInfo == null)
                return BindingUtils.InvokeInstanceMethodWithCSharpBinder(this, binder.Name, args);

            var expression = BindingUtils.EnsureObjectResult(TypeUtils.CallMethod(methodInfo, BindingUtils.GetLimitExpression(this), args.Select(arg => BindingUtils.GetLimitExpression(arg)).ToArray()));
            var restrictions = BindingUtils.GetTypeRestriction(this);

            foreach (var arg in args)
            {
                BindingRestrictions restriction = null;
                if (TypeHelpers.IsNullValue(arg))
                    restriction = BindingRestrictions.GetExpressionRestriction(ExpressionFactory.IsNull(arg.Expression));
                else
                    restriction = BindingUtils.GetTypeRestriction(arg);
                restrictions = restrictions.Merge(restriction);
            }

            return new DynamicMetaObject(expression, restrictions);
        }
    }
}
