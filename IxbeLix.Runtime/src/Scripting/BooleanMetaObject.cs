/*
 * Supplies the dynamic-binding rules for Boolean script values by building expression trees that
 * carry this object's restrictions. A member read answers only "Class", and every member write
 * throws. Logical and bitwise not both negate. Binary operators split into short-circuit logic,
 * string joining, shared equality and decimal-based comparisons, and anything else goes to the
 * base class.
 */
using IxbeLix.Runtime.Engine.ImplicitCasting;
using System;
using System.Dynamic;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Scripting
{
    class BooleanMetaObject : InteropMetaObject
    {
        public BooleanMetaObject(Expression expr, Boolean value)
            : base(expr, value)
        {
        }

        /// <summary>
        /// Only "Class" is answered here, with the constant type name "Boolean"; every other member
        /// name is bound by InteropMetaObject.
        /// </summary>
        public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
        {
            Expression result;
            if (binder.Name == "Class")
                result = Expression.Constant("Boolean");
            else
                return base.BindGetMember(binder);
            return new DynamicMetaObject(result, Restrictions);
        }

        public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
        {
            // Any assignment, whatever the member name, binds to a throw of a prebuilt
            // EngineException, so it fails when the site runs rather than when it binds.
            Expression result =
                Expression.Throw(Expression.Constant((EngineExceptionFactory.MembeIsNotACallablePropertyOnBooleanObjects(binder.Name)),
                typeof(EngineException))).EnsureObjectResult();
            return new DynamicMetaObject(result, Restrictions);
        }

        public override DynamicMetaObject BindUnaryOperation(UnaryOperationBinder binder)
        {
            Expression result = null;

            // Both ! and ~ coerce the receiver to bool and negate it, so ~true gives false rather
            // than a bitwise complement.
            if (binder.Operation == ExpressionType.Not || binder.Operation == ExpressionType.OnesComplement)
                result = Expression.Not(Expression.EnsureCastToBool());
            else
                return base.BindUnaryOperation(binder);

            return new DynamicMetaObject(result, Restrictions);
        }

        public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
        {
            // The bound result depends on both operands, so the argument's restrictions are merged
            // in. A type check on the argument is added only when the argument is not a null
            // value, because a null has no runtime type to test.
            BindingRestrictions resultRestrictions = Restrictions.Merge(arg.Restrictions);
            if (!TypeHelpers.IsNullValue(arg))
                resultRestrictions = resultRestrictions.Merge(BindingUtils.GetTypeRestriction(arg));

            Expression result = null;

            switch (binder.Operation)
            {
                case ExpressionType.And:
                    // And/Or become AndAlso/OrElse over both operands typed as their runtime
                    // types, so the right side is evaluated only when the left one does not decide
                    // the result.
                    result = Expression.AndAlso(BindingUtils.GetLimitExpression(this), BindingUtils.GetLimitExpression(arg));
                    break;
                case ExpressionType.Or:
                    result = Expression.OrElse(BindingUtils.GetLimitExpression(this), BindingUtils.GetLimitExpression(arg));
                    break;
                case ExpressionType.Equal:
                    // Equality goes through the shared MetaObjectBase binder, while inequality
                    // below compares decimal conversions, so changing one leaves the other as it
                    // is.
                    return MetaObjectBase.BindBinary(binder, this, arg);
                // Adding text joins the value's ToString with the text, e.g. true + "a" gives "Truea".
                case ExpressionType.Add:
                    // Only a string right operand joins; for example, true + 1 is bound by the
                    // base class.
                    if (arg.LimitType != typeof(string))
                        return base.BindBinaryOperation(binder, arg);
                    result = StringMetaObject.Expressions.ConcatExpression(
                        Expression.Call(BindingUtils.GetLimitExpression(this), typeof(object).GetMethod("ToString")),
                        StringMetaObject.Expressions.ToStringExpression(arg.Expression));
                    break;
                case ExpressionType.NotEqual:
                    result = Expression.NotEqual(CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                        CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(arg)));
                    break;
                // Ordering and inequality compare both sides after conversion to decimal, so
                // booleans are ordered by their decimal forms.
                case ExpressionType.GreaterThan:
                    result = Expression.GreaterThan(CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                        CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(arg)));
                    break;
                case ExpressionType.GreaterThanOrEqual:
                    result = Expression.GreaterThanOrEqual(CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                        CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(arg)));
                    break;
                case ExpressionType.LessThan:
                    result = Expression.LessThan(CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                        CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(arg)));
                    break;
                case ExpressionType.LessThanOrEqual:
                    result = Expression.LessThanOrEqual(CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                        CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(arg)));
                    break;
                default:
                    return base.BindBinaryOperation(binder, arg);
            }

            return new DynamicMetaObject(result, resultRestrictions);
        }

        /// <summary>
        /// Boolean operands become decimal wherever a numeric value is needed, including the
        /// comparison cases above.
        /// </summary>
        protected override Expression CastImplicitlyToNumeric(Expression operand)
        {
            return operand.EnsureCastToDecimal();
        }
    }
}
