/*
 * Base meta object for engine values that rejects every unary operator and supports only equality
 * among binary operators. A rejected operation binds to an expression that throws the engine's
 * not-supported exception, under the target's restrictions, so the cached rule is reused for the
 * same receiver. BindBinary is public and static so other meta objects can reuse the same equality
 * binding, with the restrictions it builds from null-ness and type.
 */
namespace IxbeLix.Runtime.Scripting
{
    using System.Dynamic;
    using System.Linq.Expressions;

    using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;

    /// <summary>
    /// An abstract base class that unifies the dynamic binding api's logic.
    /// </summary>
    [System.Reflection.Obfuscation]
    internal abstract class MetaObjectBase : DynamicMetaObject
    {
        public MetaObjectBase(Expression expr, BindingRestrictions restrictions, object value)
            : base(expr, restrictions, value)
        {
        }
        public override DynamicMetaObject BindUnaryOperation(UnaryOperationBinder binder)
        {
            return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesOperationIsNotSupportedInThisContext(string.Format("{0}", binder.Operation))))), this.Restrictions);
        }

        public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
        {
            return BindBinary(binder, this, arg);
        }

        /// <summary>
        /// Equality becomes an EqualToExpression over both limit-typed expressions. The
        /// restrictions tie the cached rule to a null target, or to the argument's runtime type
        /// when the argument is not null, so a call with a different shape rebinds.
        /// </summary>
        public static DynamicMetaObject BindBinary(BinaryOperationBinder binder, DynamicMetaObject target, DynamicMetaObject arg)
        {
            if (binder.Operation == ExpressionType.Equal)
            {
                var restrictions = target.Restrictions.Merge(arg.Restrictions);
                if (TypeHelpers.IsNullValue(target))
                    restrictions = restrictions.Merge(BindingUtils.GetNullableExpressionRestriction(target.Expression));
                if (!TypeHelpers.IsNullValue(arg))
                    restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(arg));
                return new DynamicMetaObject(new EqualToExpression(BindingUtils.GetLimitExpression(target), BindingUtils.GetLimitExpression(arg)), restrictions);
            }
            // The exception object is created once, when the rule is bound, and embedded as a
            // constant, so every run of the cached rule throws that same instance.
            return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesOperationIsNotSupportedInThisContext(string.Format("{0}", binder.Operation))))), target.Restrictions);
        }
    }
}
