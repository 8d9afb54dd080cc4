/*
 * Binds binary operators whose left operand is null. Null with null gives null for arithmetic and
 * ordering, false for And and Or, and true for Equal. With a non-null argument, the
 * order-insensitive operators Add, Multiply, And, Or and Equal are handed to the argument's own
 * binding with the operands swapped. The order-sensitive ones are rebound with a default value of
 * the argument's type in place of null, and any other operator falls through to MetaObjectBase.
 */
#pragma warning disable 659
namespace IxbeLix.Runtime.Scripting
{
    using System.Dynamic;
    using System.Linq.Expressions;

    [System.Reflection.Obfuscation]
    internal class NullMetaObject : MetaObjectBase
    {
        public NullMetaObject(Expression expr, BindingRestrictions restrictions)
            : base(expr, restrictions, null)
        {
        }

        public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
        {
            // A null object constant, returned as the result when both operands are null.
            var operand = new DynamicMetaObject(Expression.Default(typeof(object)), Restrictions.Merge(arg.Restrictions));
            // Stands in for null with a value built for the argument's LimitType, so an expression
            // such as null < 3 compares against that value instead of against null.
            var typedOperand = new DynamicMetaObject(new DefaultValueExpression(arg.LimitType), Restrictions.Merge(arg.Restrictions));
            switch (binder.Operation)
            {
                case ExpressionType.Add:
                case ExpressionType.Multiply:
                    // Add and Multiply are commutative, so the argument's binder can handle them
                    // with itself on the left.
                    return TypeHelpers.IsNullValue(arg) ? operand : arg.BindBinaryOperation(binder, this);

                case ExpressionType.Divide:
                case ExpressionType.ExclusiveOr:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                case ExpressionType.LeftShift:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                case ExpressionType.Modulo:
                case ExpressionType.RightShift:
                case ExpressionType.Subtract:
                    return TypeHelpers.IsNullValue(arg) ? operand : typedOperand.BindBinaryOperation(binder, arg);

                case ExpressionType.And:
                case ExpressionType.Or:
                    // null And null and null Or null both bind to false. The null restriction on
                    // the argument keeps this rule from applying once a non-null value arrives.
                    return TypeHelpers.IsNullValue(arg) ? new DynamicMetaObject(Engine.Logic.Function.FalseExpression, Restrictions.Merge(arg.Restrictions).Merge(BindingUtils.GetNullableExpressionRestriction(arg.Expression))) : arg.BindBinaryOperation(binder, this);
                case ExpressionType.Equal:
                    // null == null binds to true under the same null restriction, and null == x is
                    // swapped so that x's binder decides.
                    return TypeHelpers.IsNullValue(arg) ? new DynamicMetaObject(Engine.Logic.Function.TrueExpression, Restrictions.Merge(arg.Restrictions).Merge(BindingUtils.GetNullableExpressionRestriction(arg.Expression))) : arg.BindBinaryOperation(binder, this);
            }

            // Equal has already been handled above, so every operator that reaches this point,
            // such as NotEqual or Power, binds to the not-supported throw.
            return base.BindBinaryOperation(binder, arg);
        }
    }
}
#pragma warning restore 659
