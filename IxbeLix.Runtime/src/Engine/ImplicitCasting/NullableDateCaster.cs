using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
	/// <summary>
	/// Nullable variant: a missing input stays null instead of falling back to the minimum date,
	/// and every non-null result is converted to Date? so both branches of a condition share one
	/// type.
	/// </summary>
	internal sealed class NullableDateCaster : DateCaster
	{
		public static readonly Type NullableCasterType;

		static NullableDateCaster()
		{
			NullableCasterType = typeof(Date?);
		}

		public NullableDateCaster(int casterIndex) : base(casterIndex)
		{
		}

		public override object Null { get { return null; } }
		public override Type Type { get { return NullableCasterType; } }

		public override Expression CastFromNullableInt64(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<long>.HasValue(value), CastFromInt64(NullableExpressions<long>.Value(value)), NullableExpressions<Date>.NullValue);

			// A non-trivial input is stored in a variable first so it is evaluated only once.
			var valueParameter = Expression.Variable(typeof(long?));

			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(NullableExpressions<long>.HasValue(valueParameter), CastFromInt64(NullableExpressions<long>.Value(valueParameter)), NullableExpressions<Date>.NullValue));
		}

		public override Expression CastFromNullableDecimal(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<decimal>.HasValue(value), CastFromDecimal(NullableExpressions<decimal>.Value(value)), NullableExpressions<Date>.NullValue);

			var valueParameter = Expression.Variable(typeof(decimal?));

			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(NullableExpressions<decimal>.HasValue(valueParameter), CastFromDecimal(NullableExpressions<decimal>.Value(valueParameter)), NullableExpressions<Date>.NullValue));
		}

		public override Expression CastFromNullableBoolean(Expression value)
		{
			// Null stays null here, so only a present false becomes the minimum date.
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<bool>.HasValue(value), CastFromBoolean(NullableExpressions<bool>.Value(value)), NullableExpressions<Date>.NullValue);

			var valueParameter = Expression.Variable(typeof(bool?));

			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(NullableExpressions<bool>.HasValue(valueParameter), CastFromBoolean(NullableExpressions<bool>.Value(valueParameter)), NullableExpressions<Date>.NullValue));
		}

		public override Expression CastFromNullableDate(Expression value)
		{
			// A Date? input already has the target type, so no check or conversion is needed.
			return value;
		}

		public override Expression CastFromNullableDateTime(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<DateTime>.HasValue(value), CastFromDateTime(NullableExpressions<DateTime>.Value(value)), NullableExpressions<Date>.NullValue);

			var valueParameter = Expression.Variable(typeof(DateTime?));

			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(NullableExpressions<DateTime>.HasValue(valueParameter), CastFromDateTime(NullableExpressions<DateTime>.Value(valueParameter)), NullableExpressions<Date>.NullValue));
		}

		public override Expression CastFromInt32(Expression value)
		{
			// Each override wraps the base result in Date? so callers always get a nullable type,
			// even when the input cannot be null.
			return Expression.Convert(base.CastFromInt32(value), NullableCasterType);
		}

		public override Expression CastFromInt64(Expression value)
		{
			return Expression.Convert(base.CastFromInt64(value), NullableCasterType);
		}

		public override Expression CastFromDecimal(Expression value)
		{
			return Expression.Convert(base.CastFromDecimal(value), NullableCasterType);
		}

		public override Expression CastFromDouble(Expression value)
		{
			return Expression.Convert(base.CastFromDouble(value), NullableCasterType);
		}

		public override Expression CastFromBoolean(Expression value)
		{
			return Expression.Convert(base.CastFromBoolean(value), NullableCasterType);
		}

		public override Expression CastFromDate(Expression value)
		{
			// Converts the value directly, since the base method would return it unchanged.
			return Expression.Convert(value, NullableCasterType);
		}

		public override Expression CastFromDateTime(Expression value)
		{
			return Expression.Convert(base.CastFromDateTime(value), NullableCasterType);
		}

		public override Expression CastFromString(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(Expression.Equal(value, StringCaster.NullString), NullableExpressions<Date>.NullValue, Expression.Convert(Expressions.ConvertStringToDate(value), NullableCasterType));

			var valueParameter = Expression.Variable(typeof(string));

			// A null string casts to a null date and therefore needs an additional check.
			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(Expression.Equal(valueParameter, StringCaster.NullString), NullableExpressions<Date>.NullValue, Expression.Convert(Expressions.ConvertStringToDate(valueParameter), NullableCasterType)));
		}
	}
}
