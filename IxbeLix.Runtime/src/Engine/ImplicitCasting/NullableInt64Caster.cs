/*
 * Builds expression trees that convert values to long?. It keeps Int64Caster's conversion logic
 * but wraps each result in a final convert to long?. Wherever a nullable source has no value, the
 * result is null rather than 0L. The nullable overloads call the virtual CastFromX methods, which
 * resolve to this class's overrides, so both Condition branches have type long? to match
 * NullableExpressions<long>.NullValue. Strings equal to StringCaster.NullString also produce null.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
    internal sealed class NullableInt64Caster : Int64Caster
    {
        /// <summary>
        /// This is the target of every final Expression.Convert wrapper, and the value returned by
        /// Type.
        /// </summary>
        private static readonly Type NullableCasterType = typeof(long?);

        public NullableInt64Caster(int casterIndex) : base(casterIndex) {}

        /// <summary>
        /// Unlike the base class's 0L, a missing value here is represented by null.
        /// </summary>
        public override object Null
        {
            get { return null; }
        }

        public override Type Type
        {
            get { return NullableCasterType; }
        }

        /// <summary>
        /// This is an identity, because the input is already long?.
        /// </summary>
        public override Expression CastFromNullableInt64(Expression value)
        {
            return value;
        }

        public override Expression CastFromNullableDecimal(Expression value)
        {
            // CastFromDecimal resolves to this class's override, which returns long?.
            // Expression.Condition requires both branches to share a type, so a base version
            // returning long would not match NullValue.
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<decimal>.HasValue(value), CastFromDecimal(NullableExpressions<decimal>.Value(value)), NullableExpressions<long>.NullValue);

            var variable = Expression.Variable(typeof(decimal?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(NullableExpressions<decimal>.HasValue(variable),
                                                                            CastFromDecimal(NullableExpressions<decimal>.Value(variable)), NullableExpressions<long>.NullValue));
        }

        /// <summary>
        /// A null bool gives null rather than the base's 0L. True gives (long?)1 and false gives
        /// (long?)0.
        /// </summary>
        public override Expression CastFromNullableBoolean(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<bool>.HasValue(value), CastFromBoolean(NullableExpressions<bool>.Value(value)), NullableExpressions<long>.NullValue);

            var variable = Expression.Variable(typeof(bool?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(NullableExpressions<bool>.HasValue(variable),
                                                                            CastFromBoolean(NullableExpressions<bool>.Value(variable)), NullableExpressions<long>.NullValue));
        }

        public override Expression CastFromNullableDate(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<Date>.HasValue(value), CastFromDate(NullableExpressions<Date>.Value(value)), NullableExpressions<long>.NullValue);

            var variable = Expression.Variable(typeof(Date?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(NullableExpressions<Date>.HasValue(variable),
                                                                            CastFromDate(NullableExpressions<Date>.Value(variable)), NullableExpressions<long>.NullValue));
        }

        public override Expression CastFromNullableDateTime(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(NullableExpressions<DateTime>.HasValue(value), CastFromDateTime(NullableExpressions<DateTime>.Value(value)), NullableExpressions<long>.NullValue);

            var variable = Expression.Variable(typeof(DateTime?));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(NullableExpressions<DateTime>.HasValue(variable),
                                                                            CastFromDateTime(NullableExpressions<DateTime>.Value(variable)), NullableExpressions<long>.NullValue));
        }

        /// <summary>
        /// The base conversion widens int to long, and this wrapper lifts the result to long?.
        /// </summary>
        public override Expression CastFromInt32(Expression value)
        {
            return Expression.Convert(base.CastFromInt32(value), NullableCasterType);
        }

        public override Expression CastFromInt64(Expression value)
        {
            return Expression.Convert(value, NullableCasterType);
        }
        
        /// <summary>
        /// This calls ConvertDecimalToInt64 directly and lifts the result to long?.
        /// CastFromNullableDecimal depends on this override returning long?.
        /// </summary>
        public override Expression CastFromDecimal(Expression value)
        {
            return Expression.Convert(Expressions.ConvertDecimalToInt64(value), NullableCasterType);
        }

        public override Expression CastFromBoolean(Expression value)
        {
            return Expression.Convert(base.CastFromBoolean(value), NullableCasterType);
        }

        public override Expression CastFromDouble(Expression value)
        {
            return Expression.Convert(base.CastFromDouble(value), NullableCasterType);
        }
    
        public override Expression CastFromDate(Expression value)
        {
            return Expression.Convert(base.CastFromDate(value), NullableCasterType);
        }

        public override Expression CastFromDateTime(Expression value)
        {
            return Expression.Convert(base.CastFromDateTime(value), NullableCasterType);
        }

        /// <summary>
        /// The variable-or-constant case compares the string itself with StringCaster.NullString.
        /// On a match it gives null. Otherwise it parses through Int64Caster's string path and
        /// lifts the result to long?.
        /// </summary>
        public override Expression CastFromString(Expression value)
        {
            if (value.IsVariableOrConstant())
                return Expression.Condition(Expression.Equal(value, StringCaster.NullString),
                                            NullableExpressions<long>.NullValue,
                                            Expression.Convert(base.CastFromString(value), NullableCasterType));

            // The temporary is read by both the comparison and the parse, so the source string
            // expression is evaluated only once.
            var variable = Expression.Variable(typeof(string));

            return Expression.Block(new[] { variable }, Expression.Assign(variable, value), Expression.Condition(Expression.Equal(variable, StringCaster.NullString), NullableExpressions<long>.NullValue,
                                                                            Expression.Convert(base.CastFromString(variable), NullableCasterType)));

        }
    }
}
