/*
 * Binds dynamic operations on a boxed enum value. Reading or writing any member throws. ToString
 * is the only method that can be called. Binary operations first check the right-hand side: it
 * must be an integer or the same enum type. And, Or and ExclusiveOr then run on the enum's
 * underlying integer type. For enums marked [Flags], the integer result is turned back into an
 * enum value with Enum.ToObject. Every result carries this object's restrictions, and binary
 * results also carry a type restriction on the argument.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Scripting
{
    /// <summary>
    /// Wraps a single enum value for dynamic binding; each bind method returns either an expression
    /// or a throw, both guarded by the restrictions built in the constructor.
    /// </summary>
    [Obfuscation]
    internal class EnumMetaObject : MetaObjectBase
    {
        /// <summary>
        /// value.GetType() is called directly, so the value must be non-null; the type restriction
        /// is built from the expression and that runtime enum type.
        /// </summary>
        public EnumMetaObject(Expression expr, object value) 
            : base(expr, BindingUtils.GetTypeRestriction(expr, value.GetType(), value), value)
        {
        }

        /// <summary>
        /// Every member read fails, whatever the name. The exception object is created once while
        /// binding and embedded as a constant, so the same instance is thrown each time the rule
        /// runs.
        /// </summary>
        public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
        {
            return new DynamicMetaObject(
                BindingUtils.EnsureObjectResult(
                    Expression.Throw(
                        Expression.Constant(
                            EngineExceptionFactory.ValuesMemberIsNotAGettablePropertyOnEnumInstances(binder.Name)))),
                Restrictions);
        }

        /// <summary>
        /// Every member write fails the same way; the value being assigned is never evaluated.
        /// </summary>
        public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
        {
            return new DynamicMetaObject(
                BindingUtils.EnsureObjectResult(
                    Expression.Throw(
                        Expression.Constant(
                            EngineExceptionFactory.ValuesMemberIsNotASettablePropertyOnEnumInstances(binder.Name)))),
                Restrictions);
        }

        public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
        {
            // ToString is matched only by name and args is never inspected, so a call such as
            // ToString(x) also binds to the parameterless form.
            if (binder.Name == "ToString")
            {
                // The value is read as its enum type before object.ToString is called on it.
                var objCallArg = BindingUtils.GetLimitExpression(this);
                return new DynamicMetaObject(
                    ExpressionFactory.Call(objCallArg, typeof(object).GetMethod("ToString")),
                    Restrictions
                    );
            }

            // Any method name other than ToString binds to a throw.
            return new DynamicMetaObject(
                BindingUtils.EnsureObjectResult(
                    Expression.Throw(
                        Expression.Constant(
                            EngineExceptionFactory.ValuesMemberIsNotACallableMethodOnEnumInstances(binder.Name)))),
                Restrictions);
        }

        public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
        {
            // We only care about the bitwise operands
            if (!arg.LimitType.GetTypeInfo().IsEnum)
            {
                // A plain integer right side is allowed, so an enum can be combined with a raw
                // number such as 4.
                if (!TypeHelpers.IsIntegerType(arg.LimitType))
                {
                    return
                        new DynamicMetaObject(
                            BindingUtils.EnsureObjectResult(
                                Expression.Throw(
                                    Expression.Constant(
                                        EngineExceptionFactory
                                            .ValuesRightHandSideArgumentForEnumOperationMustBeX(
                                                $"{binder.Operation}")))),
                            Restrictions.Merge(BindingUtils.GetTypeRestriction(arg)));
                }
            }
            else
            {
                // Two different enum types are rejected even when they share the same underlying
                // type.
                if (LimitType != arg.LimitType)
                {
                    return
                        new DynamicMetaObject(
                            BindingUtils.EnsureObjectResult(
                                Expression.Throw(
                                    Expression.Constant(
                                        EngineExceptionFactory
                                            .ValuesArgumentsForEnumOperationMustBeOfTheSameType($"{binder.Operation}")))),
                            Restrictions.Merge(BindingUtils.GetTypeRestriction(arg)));
                }
            }

            // These checks run before the operation is looked at. Even an operation that later
            // falls through to the base binder therefore throws when the right side is neither an
            // integer nor the same enum.
            Expression result = null;
            switch (binder.Operation)
            {
                // Both sides are cast to the underlying type, so the bitwise operators work on raw
                // integers; with an int-based enum, 1 And 3 gives 1.
                case ExpressionType.And:
                    result =
                        Expression.And(
                            BindingUtils.GetLimitExpression(this).EnsureCastTo(Enum.GetUnderlyingType(LimitType)),
                            BindingUtils.GetLimitExpression(arg).EnsureCastTo(Enum.GetUnderlyingType(LimitType)));
                    break;
                case ExpressionType.Or:
                    result =
                        Expression.Or(
                            BindingUtils.GetLimitExpression(this).EnsureCastTo(Enum.GetUnderlyingType(LimitType)),
                            BindingUtils.GetLimitExpression(arg).EnsureCastTo(Enum.GetUnderlyingType(LimitType)));
                    break;
                case ExpressionType.ExclusiveOr:
                    result =
                        Expression.ExclusiveOr(
                            BindingUtils.GetLimitExpression(this).EnsureCastTo(Enum.GetUnderlyingType(LimitType)),
                            BindingUtils.GetLimitExpression(arg).EnsureCastTo(Enum.GetUnderlyingType(LimitType)));
                    break;
                // Operations other than the three bitwise ones are passed to the base binder after
                // the type checks have succeeded.
                default:
                    return base.BindBinaryOperation(binder, arg);
            }

            // Only an attribute whose type is exactly FlagsAttribute counts. For a Flags enum, 1
            // Or 4 is passed to the Enum.ToObject overload that matches the underlying type,
            // giving the enum value 5; without Flags the result stays as the integer 5.
            if (LimitType.GetCustomAttributes(true).Any(attr => attr.GetType() == typeof(FlagsAttribute)))
            {
                result = ExpressionFactory.Call(
                    typeof(Enum).GetMethod("ToObject", new[] { typeof(Type), Enum.GetUnderlyingType(LimitType) }),
                    Expression.Constant(LimitType, typeof(Type)), result);
            }

            // The cast and the chosen path depend on the argument's type, so the rule must be
            // restricted to that type as well as to this value's.
            BindingRestrictions restrictions = Restrictions.Merge(BindingUtils.GetTypeRestriction(arg));
            return new DynamicMetaObject(result, restrictions);
        }

    }
}
