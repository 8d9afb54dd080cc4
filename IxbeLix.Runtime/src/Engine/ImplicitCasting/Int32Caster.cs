/*
 * Builds expression trees that convert values of other scalar types to int. Nullable sources with
 * no value become 0, and booleans become 1 or 0. Date and DateTime values pass through decimal
 * before a final convert to int, and strings are parsed to decimal and then narrowed. Each
 * nullable overload reads its input twice, once for HasValue and once for Value. Any input that is
 * not a plain variable or constant is therefore first stored in a block-local variable, so the
 * source expression runs only once.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
    internal sealed class Int32Caster : ImplicitCaster
    {
        /// <summary>
        /// This is both the value returned by Type and the target of the Expression.Convert calls
        /// in the Date and DateTime paths.
        /// </summary>
        public static readonly Type CasterType = typeof(Int32);

        /// <summary>
        /// Zero and One are built once in the static constructor and shared by every tree this
        /// caster produces. Expression.Constant(0) is typed int, which matches the int branches of
        /// each Condition.
        /// </summary>
        public static readonly Expression Zero;
        public static readonly Expression One;

        static Int32Caster()
        {
            Zero = Expression.Constant(0);
            One = Expression.Constant(1);
        }

        public Int32Caster(int casterIndex) : base(casterIndex) { }

        /// <summary>
        /// Zero is the value used when there is no value, matching the Zero fallback used by every
        /// nullable overload below.
        /// </summary>
        public override object Null
        {
            get { return 0; }
        }

        public override Type Type
        {
            get { return CasterType; }
        }

        /// <summary>
        /// A variable or constant can be read twice without side effects, so the Condition tests it
        /// directly. For example, a null long? gives 0, and 5L gives ConvertInt64ToInt32(5).
        /// </summary>
        public override Expression CastFromNullableInt64(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<long>.HasValue(value), Expressions.ConvertInt64ToInt32(NullableExpressions<long>.Value(value)), Zero);

            // The temporary is declared only in the Block's variable list, so it is not visible
            // outside the returned expression.
            var variable = Expression.Variable(typeof(long?));

            // The Block assigns first and then evaluates the Condition. The Condition is the last
            // expression, so it supplies the block's int result.
            return Expression.Block( new [] { variable }, Expression.Assign(variable, value),
                           Expression.Condition(NullableExpressions<long>.HasValue(variable), Expressions.ConvertInt64ToInt32(NullableExpressions<long>.Value(variable)), Zero));
        }

        public override Expression CastFromNullableDecimal(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<decimal>.HasValue(value), Expressions.ConvertDecimalToInt32(NullableExpressions<decimal>.Value(value)), Zero);
            
            var variable = Expression.Variable(typeof(decimal?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value),
                           Expression.Condition(NullableExpressions<decimal>.HasValue(variable), Expressions.ConvertDecimalToInt32(NullableExpressions<decimal>.Value(variable)), Zero));
        }

        /// <summary>
        /// This uses a nested Condition: null maps to 0, true to 1 and false to 0.
        /// </summary>
        public override Expression CastFromNullableBoolean(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<bool>.HasValue(value), Expression.Condition(NullableExpressions<bool>.Value(value), One, Zero), Zero);

            var variable = Expression.Variable(typeof(bool?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value),
                           Expression.Condition(NullableExpressions<bool>.HasValue(variable), Expression.Condition(NullableExpressions<bool>.Value(variable), One, Zero), Zero));
        }

        /// <summary>
        /// The Date value is converted to decimal first. Expression.Convert then narrows that
        /// decimal to int through decimal's explicit conversion, which drops any fractional part.
        /// </summary>
        public override Expression CastFromNullableDate(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<Date>.HasValue(value), Expression.Convert(Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(value)), CasterType), Zero);

            var variable = Expression.Variable(typeof(Date?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value),
                           Expression.Condition(NullableExpressions<Date>.HasValue(variable), Expression.Convert(Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(variable)), CasterType), Zero));
        }

        public override Expression CastFromNullableDateTime(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<DateTime>.HasValue(value), Expression.Convert(Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(value)), CasterType), Zero);

            var variable = Expression.Variable(typeof(DateTime?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value),
                           Expression.Condition(NullableExpressions<DateTime>.HasValue(variable), Expression.Convert(Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(variable)), CasterType), Zero));
        }

        /// <summary>
        /// Returning the node itself adds no conversion when the source is already int.
        /// </summary>
        public override Expression CastFromInt32(Expression value)
        {
            return value;
        }

        public override Expression CastFromInt64(Expression value)
        {
            return Expressions.ConvertInt64ToInt32(value);
        }

        public override Expression CastFromDecimal(Expression value)
        {
            return Expressions.ConvertDecimalToInt32(value);
        }
        
        public override Expression CastFromDouble(Expression value)
        {
            return Expressions.ConvertDoubleToInt32(value);
        }

        /// <summary>
        /// Expression.Condition needs a bool-typed test, so the incoming value must already be a
        /// bool expression.
        /// </summary>
        public override Expression CastFromBoolean(Expression value)
        {
            return Expression.Condition(value, One, Zero);
        }

        public override Expression CastFromDate(Expression value)
        {
            return Expression.Convert(Expressions.ConvertDateToDecimal(value), CasterType);
        }

        public override Expression CastFromDateTime(Expression value)
        {
            return Expression.Convert(Expressions.ConvertDateTimeToDecimal(value), CasterType);
        }

        /// <summary>
        /// There is no direct string-to-int step. The string is parsed to decimal, and that decimal
        /// goes through the same narrowing as CastFromDecimal.
        /// </summary>
        public override Expression CastFromString(Expression value)
        {
            return Expressions.ConvertDecimalToInt32(Expressions.ConvertStringToDecimal(value));
        }
    }
}
