/*
 * Builds LINQ expression trees that turn values of the engine's source types into double. Each
 * nullable input becomes a conditional that yields the converted value when one is present and the
 * shared Zero node when it is not. Any other input that is not a variable or constant is first
 * stored in a block-local temporary, so it is evaluated once. Booleans become One or Zero, Date
 * and DateTime values pass through decimal helpers before the double conversion, and strings are
 * parsed to decimal and then handed to CastFromDecimal.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
    sealed class DoubleCaster : ImplicitCaster
    {
        public static readonly Type CasterType = typeof(double);
        /// <summary>
        /// Zero and One are built once and reused across every tree this caster returns, which is
        /// allowed because expression nodes are immutable.
        /// </summary>
        public static readonly Expression Zero = Expression.Constant(0d);
        public static readonly Expression One = Expression.Constant(1d);

        public DoubleCaster(int casterIndex)
            : base(casterIndex)
        {
        }

        /// <summary>
        /// Boxed 0d, the same value the nullable casts fall back to when their input has no value.
        /// </summary>
        public override object Null
        {
            get { return 0d; }
        }

        public override Type Type
        {
            get { return CasterType; }
        }

        public override Expression CastFromNullableInt64(Expression value)
        {
            // A variable or constant can be read twice, once for HasValue and once for Value,
            // without its work or side effects happening twice.
            if (ExpressionFactory.IsVariableOrConstant(value))
            {
                return Expression.Condition(
                    NullableExpressions<long>.HasValue(value),
                    Expression.Convert(NullableExpressions<long>.Value(value), CasterType),
                    Zero);
            }
            else
            {
                // Any other expression, such as a method call, would run twice if read twice, so
                // it is assigned to this temporary and the test and read use the temporary
                // instead. For example, a call that returns null runs once, HasValue on the
                // temporary is false, and the block yields 0d.
                var temp = Expression.Variable(typeof(long?));

                return Expression.Block(new[] { temp },
                    Expression.Assign(temp, value),
                    Expression.Condition(
                        NullableExpressions<long>.HasValue(temp),
                        Expression.Convert(NullableExpressions<long>.Value(temp), CasterType),
                        Zero));
            }
        }

        public override Expression CastFromNullableDecimal(Expression value)
        {
            if (ExpressionFactory.IsVariableOrConstant(value))
            {
                return Expression.Condition(
                    NullableExpressions<decimal>.HasValue(value),
                    Expression.Convert(NullableExpressions<decimal>.Value(value), CasterType),
                    Zero);
            }
            else
            {
                var temp = Expression.Variable(typeof(decimal?));

                return Expression.Block(new[] { temp },
                    Expression.Assign(temp, value),
                    Expression.Condition(
                        NullableExpressions<decimal>.HasValue(temp),
                        Expression.Convert(NullableExpressions<decimal>.Value(temp), CasterType),
                        Zero));
            }
        }

        public override Expression CastFromNullableBoolean(Expression value)
        {
            if (ExpressionFactory.IsVariableOrConstant(value))
            {
                // The inner condition maps true to 1d and false to 0d, and the outer one maps null
                // to 0d, so null and false give the same result.
                return Expression.Condition(
                    NullableExpressions<bool>.HasValue(value),
                    Expression.Condition(NullableExpressions<bool>.Value(value), One, Zero),
                    Zero);
            }
            else
            {
                var temp = Expression.Variable(typeof(bool?));

                return Expression.Block(new[] { temp },
                    Expression.Assign(temp, value),
                    Expression.Condition(
                        NullableExpressions<bool>.HasValue(temp),
                        Expression.Condition(NullableExpressions<bool>.Value(temp), One, Zero),
                        Zero));
            }
        }

        public override Expression CastFromNullableDate(Expression value)
        {
            if (ExpressionFactory.IsVariableOrConstant(value))
            {
                // The date is converted to decimal by the helper first and that decimal is then
                // converted to double, so the number produced is whatever ConvertDateToDecimal
                // defines.
                return Expression.Condition(
                    NullableExpressions<Date>.HasValue(value),
                    Expression.Convert(Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(value)), CasterType),
                    Zero);
            }
            else
            {
                var variable = Expression.Variable(typeof(Date?));

                return Expression.Block(new[] { variable },
                    Expression.Assign(variable, value),
                    Expression.Condition(
                        NullableExpressions<Date>.HasValue(variable),
                        Expression.Convert(Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(variable)), CasterType),
                        Zero));
            }
        }

        public override Expression CastFromNullableDateTime(Expression value)
        {
            if (ExpressionFactory.IsVariableOrConstant(value))
            {
                return Expression.Condition(
                    NullableExpressions<DateTime>.HasValue(value),
                    Expression.Convert(Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(value)), CasterType),
                    Zero);
            }
            else
            {
                var variable = Expression.Variable(typeof(DateTime?));

                return Expression.Block(new[] { variable },
                    Expression.Assign(variable, value),
                    Expression.Condition(
                        NullableExpressions<DateTime>.HasValue(variable),
                        Expression.Convert(Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(variable)), CasterType),
                        Zero));
            }
        }

        public override Expression CastFromInt32(Expression value)
        {
            // Convert from int to double is exact, because every int fits in a double's 53-bit
            // significand.
            return Expression.Convert(value, CasterType);
        }

        public override Expression CastFromInt64(Expression value)
        {
            // A long with a magnitude above 2^53 is rounded to the nearest double by this
            // conversion.
            return Expression.Convert(value, CasterType);
        }

        public override Expression CastFromDecimal(Expression value)
        {
            // Convert uses decimal's explicit conversion to double, which rounds to the nearest
            // double when the decimal has more digits than a double can hold.
            return Expression.Convert(value, CasterType);
        }

        public override Expression CastFromDouble(Expression value)
        {
            // The input is already double, so no Convert node is added.
            return value;
        }

        public override Expression CastFromBoolean(Expression value)
        {
            // The value must be a bool expression: true gives 1d and false gives 0d.
            return Expression.Condition(value, One, Zero);
        }

        public override Expression CastFromDate(Expression value)
        {
            return Expression.Convert(Expressions.ConvertDateToDecimal(value), CasterType);
        }

        public override Expression CastFromDateTime(Expression value)
        {
            // Like CastFromDate, the result is the double form of whatever number
            // ConvertDateTimeToDecimal produces.
            return Expression.Convert(Expressions.ConvertDateTimeToDecimal(value), CasterType);
        }

        public override Expression CastFromString(Expression value)
        {
            // Routing through CastFromDecimal means a string and the decimal parsed from it always
            // give the same double.
            return CastFromDecimal(Expressions.ConvertStringToDecimal(value));
        }
    }
}
