/*
 * Binds dynamic operations on boxed integer values. Arithmetic, comparison, shift and bitwise
 * binary operators go through MakeBinary. MakeBinary converts both operands to a common type using
 * a table keyed on their TypeCodes, then calls the expression builder passed in by each Make
 * method. When the table has no entry for an operand pair, it throws; BindBinaryOperation catches
 * this and falls back to the base binder. Adding a string concatenates text instead of doing
 * arithmetic. Reading Class on a long yields "Integer", and assigning any member throws. Results
 * carry this object's restrictions, and binary ones also carry the right side's restrictions.
 */
using System;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using Expression = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime.Scripting
{
    /// <summary>
    /// Extends InteropMetaObject, which handles everything this class passes to base, including
    /// unlisted members and operators.
    /// </summary>
    [Obfuscation]
    internal class IntegerMetaObject : InteropMetaObject
    {
        public IntegerMetaObject(Expression expr, object value)
            : base(expr, value)
        {
        }

        /// <summary>
        /// The Class member reports "Integer" only when the value is a long. For other integer
        /// types, and for every other member name, the base binder answers.
        /// </summary>
        public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
        {
            Expression result = null;
            if (binder.Name == "Class")
            {
                if (LimitType == typeof(long))
                {
                    result = Expression.Constant("Integer");
                }
                else
                {
                    return base.BindGetMember(binder);
                }
            }
            else
            {
                return base.BindGetMember(binder);
            }

            return new DynamicMetaObject(result, Restrictions);

        }

        /// <summary>
        /// No member of an integer can be assigned; the thrown exception is created once while
        /// binding and embedded as a constant.
        /// </summary>
        public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
        {
            return new DynamicMetaObject(
                BindingUtils.EnsureObjectResult(
                    Expression.Throw(
                        Expression.Constant(
                            EngineExceptionFactory.ValuesMemberIsNotASettablePropertyOnIntegerObjects(binder.Name)))),
                Restrictions);
        }

        public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
        {
            // MakeBinary throws a plain Exception for operand type pairs it has no entry for. This
            // catch turns that into the base binding, so an unsupported pair never surfaces as an
            // error at bind time.
            try
            {
                switch (binder.Operation)
                {
                    case ExpressionType.Add:
                        return MakeAdd(arg);
                    case ExpressionType.Subtract:
                        return MakeSubtract(arg);
                    case ExpressionType.Multiply:
                        return MakeMultiply(arg);
                    case ExpressionType.Divide:
                        return MakeDivide(arg);
                    case ExpressionType.Modulo:
                        return MakeMod(arg);
                    case ExpressionType.GreaterThan:
                        return MakeGreater(arg);
                    case ExpressionType.GreaterThanOrEqual:
                        return MakeGreaterOrEqual(arg);
                    case ExpressionType.LessThan:
                        return MakeLess(arg);
                    case ExpressionType.LessThanOrEqual:
                        return MakeLessOrEqual(arg);
                    case ExpressionType.LeftShift:
                        return MakeLeftShift(arg);
                    case ExpressionType.RightShift:
                        return MakeRightShift(arg);
                    case ExpressionType.ExclusiveOr:
                        return MakeXor(arg);
                    case ExpressionType.And:
                        return MakeBitwiseAnd(arg);
                    case ExpressionType.Or:
                        return MakeBitwiseOr(arg);
                    case ExpressionType.Equal:
                        // Equality does not go through MakeBinary's conversion table; it is handed
                        // to the shared static MetaObjectBase.BindBinary.
                        return MetaObjectBase.BindBinary(binder, this, arg);

                    default:
                        return base.BindBinaryOperation(binder, arg);
                }
            }
            catch (Exception)
            {
                // unsupported operand combination, fall back to the default binding
                return base.BindBinaryOperation(binder, arg);
            }
        }

        public override DynamicMetaObject BindUnaryOperation(UnaryOperationBinder binder)
        {
            var unaryOperandExpression = (Expression)null;

            // Logical not converts the value to bool first, then negates it; ones complement is
            // bitwise.
            if (binder.Operation == ExpressionType.Not)
            {
                // Here Expression.EnsureCastToBool() is applied to this object's Expression
                // property, not to the limit-typed value. OnesComplement keeps the integer type,
                // so ~5L gives -6L.
                unaryOperandExpression = Expression.Not(Expression.EnsureCastToBool());
            }
            else if (binder.Operation == ExpressionType.OnesComplement)
            {
                unaryOperandExpression = Expression.OnesComplement(BindingUtils.GetLimitExpression(this));
            }
            else
            {
                // Unary operators other than Not and OnesComplement, such as Negate, are left to
                // the base binder.
                return base.BindUnaryOperation(binder);
            }

            return new DynamicMetaObject(unaryOperandExpression, Restrictions);
        }

        private DynamicMetaObject MakeAdd(DynamicMetaObject rhs)
        {
            // A string right side turns addition into concatenation: this value's ToString result
            // is joined with the right side converted by StringMetaObject's ToStringExpression, so
            // 5 + "a" gives "5a".
            if (rhs.LimitType == typeof(string))
            {
                var concatMethod = typeof(string).GetMethod("Concat", new[] { typeof(string), typeof(string) });
                var thisAsObjCall = BindingUtils.GetLimitExpression(this);
                var thisToString = ExpressionFactory.Call(thisAsObjCall, typeof(object).GetMethod("ToString"));
                var concatExpression = ExpressionFactory.Call(concatMethod, thisToString, StringMetaObject.Expressions.ToStringExpression(rhs.Expression));
                // The string type restriction on the right side keeps this concatenation rule from
                // being reused for numeric right sides.
                return new DynamicMetaObject(
                    concatExpression,
                    Restrictions.Merge(BindingUtils.GetTypeRestriction(rhs)));
            }

            // Any other right side goes through MakeBinary's numeric conversion.
            return MakeBinary(this, rhs, Expression.Add);
        }

        private DynamicMetaObject MakeSubtract(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.Subtract);
        }

        private DynamicMetaObject MakeMultiply(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.Multiply);
        }

        private DynamicMetaObject MakeDivide(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.Divide);
        }

        private DynamicMetaObject MakeMod(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.Modulo);
        }

        private DynamicMetaObject MakeRightShift(DynamicMetaObject rhs)
        {
            // Shift nodes need an Int32 shift count, so the right side is cast to Int32 after
            // MakeBinary's conversion. For example, 1 (Int32) << 3L casts the left side to Int64,
            // casts 3L back to Int32, and gives 8L.
            return MakeBinary(this, rhs, (l, r) => Expression.RightShift(l, r.EnsureCastToInt32()));
        }

        private DynamicMetaObject MakeLeftShift(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, (l, r) => Expression.LeftShift(l, r.EnsureCastToInt32()));
        }

        private DynamicMetaObject MakeXor(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.ExclusiveOr);
        }

        private DynamicMetaObject MakeBitwiseOr(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.Or);
        }

        private DynamicMetaObject MakeBitwiseAnd(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.And);
        }

        private DynamicMetaObject MakeLessOrEqual(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.LessThanOrEqual);
        }

        private DynamicMetaObject MakeLess(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.LessThan);
        }

        private DynamicMetaObject MakeGreaterOrEqual(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.GreaterThanOrEqual);
        }

        private DynamicMetaObject MakeGreater(DynamicMetaObject rhs)
        {
            return MakeBinary(this, rhs, Expression.GreaterThan);
        }

        /// <summary>
        /// Builds one binary node from the left operand, which is always this object, and the right
        /// operand. It picks a conversion from the two TypeCodes, calls exprMaker on the converted
        /// operands, and returns the node with merged restrictions.
        /// </summary>
        private DynamicMetaObject MakeBinary(DynamicMetaObject lhs, DynamicMetaObject rhs, Func<Expression, Expression, Expression> exprMaker)
        {
            Expression expr = null;
            var lhsLimitTypeCode = Type.GetTypeCode(lhs.LimitType);
            var rhsLimitTypeCode = Type.GetTypeCode(rhs.LimitType);

            // With matching TypeCodes no conversion is done, so the operator runs in that type;
            // for example, 7L / 2L is integer division and gives 3L.
            if (lhsLimitTypeCode == rhsLimitTypeCode)
            {
                // Same types, yay
                var left = lhs.GetLimitExpression();
                var right = rhs.GetLimitExpression();
                expr = exprMaker(left, right);
            }
            else if (rhs.IsNullValue())
            {
                expr = new DefaultValueExpression(typeof (object));
            }
            else
            {
                // For most listed pairs, the operand with the narrower type is cast to the other's
                // type. For example, 3 (Int32) + 2.5 (Double) casts the left side to Double and
                // gives 5.5.
                switch (lhsLimitTypeCode)
                {
                    // When the left side is a long, Int16, UInt16, Int32, UInt32 and Boolean right
                    // sides are cast to Int64; 3L + 2 gives 5L.
                    case TypeCode.Int64:
                        switch (rhsLimitTypeCode)
                        {
                            case TypeCode.Empty:
                                expr = new DefaultValueExpression(typeof(object));
                                break;
                            // A DateTime right side sends both operands through
                            // CastImplicitlyToNumeric, which in this class converts them to
                            // decimal.
                            case TypeCode.DateTime:
                                expr = exprMaker(CastImplicitlyToNumeric(lhs.GetLimitExpression()), CastImplicitlyToNumeric(rhs.GetLimitExpression()));
                                break;
                            case TypeCode.Single:
                            case TypeCode.Double:
                            case TypeCode.Decimal:
                            case TypeCode.UInt64:
                                // Single, Double, Decimal and UInt64 right sides instead pull the
                                // long left side up to their own type.
                                expr = exprMaker(lhs.Expression.EnsureCastTo(rhs.LimitType), rhs.GetLimitExpression());
                                break;
                            case TypeCode.Boolean:
                            case TypeCode.Int16:
                            case TypeCode.UInt16:
                            case TypeCode.Int32:
                            case TypeCode.UInt32:
                                expr = exprMaker(lhs.GetLimitExpression(), rhs.Expression.EnsureCastTo(lhs.LimitType));
                                break;
                            default:
                                // Right-side TypeCodes not listed here, such as String for non-Add
                                // operators or Char, throw; BindBinaryOperation catches this.
                                throw new Exception();
                        }
                        break;
                    case TypeCode.Int32:
                        switch (rhsLimitTypeCode)
                        {
                            case TypeCode.Empty:
                                expr = new DefaultValueExpression(typeof(object));
                                break;
                            case TypeCode.DateTime:
                                expr = exprMaker(CastImplicitlyToNumeric(lhs.GetLimitExpression()), CastImplicitlyToNumeric(rhs.GetLimitExpression()));
                                break;
                            case TypeCode.Int16:
                            case TypeCode.UInt16:
                                expr = exprMaker(lhs.GetLimitExpression(), rhs.Expression.EnsureCastTo(lhs.LimitType));
                                break;
                            case TypeCode.Boolean:
                            case TypeCode.UInt32:
                            case TypeCode.Int64:
                            case TypeCode.UInt64:
                            case TypeCode.Single:
                            case TypeCode.Double:
                            case TypeCode.Decimal:
                                expr = exprMaker(lhs.Expression.EnsureCastTo(rhs.LimitType), rhs.GetLimitExpression());
                                break;
                            default:
                                throw new Exception();
                        }
                        break;
                    case TypeCode.Int16:
                        switch (rhsLimitTypeCode)
                        {
                            case TypeCode.Empty:
                                expr = new DefaultValueExpression(typeof(object));
                                break;
                            case TypeCode.DateTime:
                                expr = exprMaker(CastImplicitlyToNumeric(lhs.GetLimitExpression()), CastImplicitlyToNumeric(rhs.GetLimitExpression()));
                                break;
                            case TypeCode.Boolean:
                            case TypeCode.UInt16:
                            case TypeCode.Int32:
                            case TypeCode.UInt32:
                            case TypeCode.Int64:
                            case TypeCode.UInt64:
                            case TypeCode.Single:
                            case TypeCode.Double:
                            case TypeCode.Decimal:
                                expr = exprMaker(lhs.Expression.EnsureCastTo(rhs.LimitType), rhs.GetLimitExpression());
                                break;
                            default:
                                throw new Exception();
                        }
                        break;
                    // When an unsigned long meets a signed type, including Int64, the signed right
                    // side is cast to UInt64; only floating and decimal types take precedence.
                    case TypeCode.UInt64:
                        switch (rhsLimitTypeCode)
                        {
                            case TypeCode.Empty:
                                expr = new DefaultValueExpression(typeof(object));
                                break;
                            case TypeCode.DateTime:
                                expr = exprMaker(CastImplicitlyToNumeric(lhs.GetLimitExpression()), CastImplicitlyToNumeric(rhs.GetLimitExpression()));
                                break;
                            case TypeCode.Single:
                            case TypeCode.Double:
                            case TypeCode.Decimal:
                                expr = exprMaker(lhs.Expression.EnsureCastTo(rhs.LimitType), rhs.GetLimitExpression());
                                break;
                            case TypeCode.Boolean:
                            case TypeCode.Int16:
                            case TypeCode.UInt16:
                            case TypeCode.Int32:
                            case TypeCode.UInt32:
                            case TypeCode.Int64:
                                expr = exprMaker(lhs.GetLimitExpression(), rhs.Expression.EnsureCastTo(lhs.LimitType));
                                break;
                            default:
                                throw new Exception();
                        }
                        break;
                    case TypeCode.UInt32:
                        switch (rhsLimitTypeCode)
                        {
                            case TypeCode.Empty:
                                expr = new DefaultValueExpression(typeof(object));
                                break;
                            case TypeCode.DateTime:
                                expr = exprMaker(CastImplicitlyToNumeric(lhs.GetLimitExpression()), CastImplicitlyToNumeric(rhs.GetLimitExpression()));
                                break;
                            case TypeCode.Int16:
                            case TypeCode.UInt16:
                            case TypeCode.Int32:
                                expr = exprMaker(lhs.GetLimitExpression(), rhs.Expression.EnsureCastTo(lhs.LimitType));
                                break;
                            case TypeCode.Boolean:
                            case TypeCode.Int64:
                            case TypeCode.UInt64:
                            case TypeCode.Single:
                            case TypeCode.Double:
                            case TypeCode.Decimal:
                                expr = exprMaker(lhs.Expression.EnsureCastTo(rhs.LimitType), rhs.GetLimitExpression());
                                break;
                            default:
                                throw new Exception();
                        }
                        break;
                    case TypeCode.UInt16:
                        switch (rhsLimitTypeCode)
                        {
                            case TypeCode.Empty:
                                expr = new DefaultValueExpression(typeof(object));
                                break;
                            case TypeCode.DateTime:
                                expr = exprMaker(CastImplicitlyToNumeric(lhs.GetLimitExpression()), CastImplicitlyToNumeric(rhs.GetLimitExpression()));
                                break;
                            case TypeCode.Int16:
                                expr = exprMaker(lhs.GetLimitExpression(), rhs.Expression.EnsureCastTo(lhs.LimitType));
                                break;
                            case TypeCode.Boolean:
                            case TypeCode.Int32:
                            case TypeCode.UInt32:
                            case TypeCode.Int64:
                            case TypeCode.UInt64:
                            case TypeCode.Single:
                            case TypeCode.Double:
                            case TypeCode.Decimal:
                                expr = exprMaker(lhs.Expression.EnsureCastTo(rhs.LimitType), rhs.GetLimitExpression());
                                break;
                            default:
                                throw new Exception();
                        }
                        break;
                }
            }

            // The right side's own restrictions are always kept. A type restriction is added only
            // when the right side is non-null, so the rule is reused only for the same right-side
            // type that drove the conversion choice.
            var restrictions = Restrictions.Merge(rhs.Restrictions);
            if (!rhs.IsNullValue())
            {
                restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(rhs));
            }

            return new DynamicMetaObject(expr, restrictions);
        }

        /// <summary>
        /// Overrides the base numeric conversion so that DateTime operands are combined as decimal
        /// values.
        /// </summary>
        protected override Expression CastImplicitlyToNumeric(Expression operand)
        {
            return operand.EnsureCastToDecimal();
        }
    }
}
