/*
 * Builds expression trees that convert values of other scalar types to long. Its conversions
 * follow the same shape as Int32Caster's: nullable inputs without a value give 0L, and booleans
 * give 1L or 0L. Date, DateTime and string sources go through decimal. For nullable inputs that
 * are not a variable or constant, the value is first stored in a block-local variable so it is
 * evaluated once. The class is left unsealed so NullableInt64Caster can reuse these conversions
 * through base calls.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
    /// <summary>
    /// NullableInt64Caster derives from this class and overrides most members. Any change to the
    /// conversions here therefore also changes what its base calls produce.
    /// </summary>
    internal class Int64Caster : ImplicitCaster
    {
        public static readonly Type CasterType = typeof(Int64);

        public static readonly Expression Zero;
        public static readonly Expression One;

        static Int64Caster()
        {
            // The L suffix types these constants as long. Without it, the Condition branches would
            // be int against the long produced by Value or the conversion helpers, and the node
            // would fail to build.
            Zero = Expression.Constant(0L);
            One = Expression.Constant(1L);
        }

        public Int64Caster(int casterIndex) : base(casterIndex) {}
        
        public override object Null
        {
            get { return 0L; }
        }

        public override Type Type
        {
            get { return CasterType; }
        }

        /// <summary>
        /// The Value of a long? is already long, so no conversion is needed. A null input gives 0L,
        /// and 7L gives 7L.
        /// </summary>
        public override Expression CastFromNullableInt64(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<long>.HasValue(value), NullableExpressions<long>.Value(value), Zero);

            var variable = Expression.Variable(typeof(long?));

            // The source is assigned once to the temporary, and both HasValue and Value then read
            // that temporary.
            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(NullableExpressions<long>.HasValue(variable), NullableExpressions<long>.Value(variable), Zero));
        }

        public override Expression CastFromNullableDecimal(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<decimal>.HasValue(value), Expressions.ConvertDecimalToInt64(NullableExpressions<decimal>.Value(value)), Zero);

            var variable = Expression.Variable(typeof(decimal?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(NullableExpressions<decimal>.HasValue(variable),
                                                                         Expressions.ConvertDecimalToInt64(NullableExpressions<decimal>.Value(variable)), Zero));
        }

        /// <summary>
        /// Nested Condition: null gives 0L, true gives 1L, false gives 0L.
        /// </summary>
        public override Expression CastFromNullableBoolean(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<bool>.HasValue(value), Expression.Condition(NullableExpressions<bool>.Value(value), One, Zero), Zero);
            
            var variable = Expression.Variable(typeof(bool?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(NullableExpressions<bool>.HasValue(variable), Expression.Condition(NullableExpressions<bool>.Value(variable), One, Zero), Zero));
        }

        /// <summary>
        /// The Date goes through decimal and is then narrowed to long with Expression.Convert, the
        /// same route as CastFromDate.
        /// </summary>
        public override Expression CastFromNullableDate(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<Date>.HasValue(value), Expression.Convert(Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(value)), CasterType), Zero);

            var variable = Expression.Variable(typeof(Date?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(NullableExpressions<Date>.HasValue(variable), Expression.Convert(Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(variable)), CasterType), Zero));
        }

        public override Expression CastFromNullableDateTime(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<DateTime>.HasValue(value), Expression.Convert(Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(value)), CasterType), Zero);

            var variable = Expression.Variable(typeof(DateTime?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(NullableExpressions<DateTime>.HasValue(variable), Expression.Convert(Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(variable)), CasterType), Zero));
        }

        /// <summary>
        /// Widening int to long with Expression.Convert always keeps the value, so no helper is
        /// needed.
        /// </summary>
        public override Expression CastFromInt32(Expression value)
        {
            return Expression.Convert(value, CasterType);
        }

        /// <summary>
        /// This is an identity: the node is returned as is when it is already long.
        /// </summary>
        public override Expression CastFromInt64(Expression value)
        {
            return value;
        }
        
        public override Expression CastFromDecimal(Expression value)
        {
            return Expressions.ConvertDecimalToInt64(value);
        }
        
        public override Expression CastFromDouble(Expression value)
        {
            return Expressions.ConvertDoubleToInt64(value);
        }

        /// <summary>
        /// Value must be a bool-typed expression, because it is used directly as the Condition
        /// test.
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
        /// The string is parsed into a decimal, and that decimal then goes through the same
        /// ConvertDecimalToInt64 step as CastFromDecimal.
        /// </summary>
        public override Expression CastFromString(Expression value)
        {
            return Expressions.ConvertDecimalToInt64(Expressions.ConvertStringToDecimal(value));
        }
    }
}
