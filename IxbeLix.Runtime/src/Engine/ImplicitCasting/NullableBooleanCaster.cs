/*
 * Builds expression trees that cast values to bool?, keeping null as null instead of collapsing it
 * to false as the base BooleanCaster does. Non-nullable casts reuse the base zero tests and wrap
 * the bool result in a Convert to bool?. Nullable inputs branch on HasValue, and the value branch
 * calls this class's virtual CastFromX override, which already yields bool?, so both Condition
 * branches share a type with NullValue. As in the base class, inputs that are neither variables
 * nor constants are first stored in a block temporary so they are evaluated once.
 */
using IxbeLix.Runtime.Engine.Compiler;
using System;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
	internal sealed class NullableBooleanCaster : BooleanCaster
	{
		public static readonly Type NullableCasterType = typeof(Nullable<bool>);

		public NullableBooleanCaster(int casterIndex) : base(casterIndex) { }

		public override object Null
		{
			// A missing value stays null here, rather than the base class's false.
			get { return null; }
		}
		public override Type Type
		{
			get { return NullableCasterType; }
		}

		public override Expression CastFromNullableInt64(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<long>.HasValue(value), CastFromInt64(NullableExpressions<long>.Value(value)), NullableExpressions<bool>.NullValue);

			ParameterExpression v = Expression.Variable(typeof(long?));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(NullableExpressions<long>.HasValue(v), CastFromInt64(NullableExpressions<long>.Value(v)), NullableExpressions<bool>.NullValue));
		}

		public override Expression CastFromNullableDecimal(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<decimal>.HasValue(value), CastFromDecimal(NullableExpressions<decimal>.Value(value)), NullableExpressions<bool>.NullValue);

			ParameterExpression v = Expression.Variable(typeof(decimal?));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(NullableExpressions<decimal>.HasValue(v), CastFromDecimal(NullableExpressions<decimal>.Value(v)), NullableExpressions<bool>.NullValue));
		}
		public override Expression CastFromNullableBoolean(Expression value)
		{
			// The input is already bool?, so it is returned unchanged, null included.
			return value;
		}

		public override Expression CastFromNullableDate(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<Date>.HasValue(value), CastFromDate(NullableExpressions<Date>.Value(value)), NullableExpressions<bool>.NullValue);

			ParameterExpression v = Expression.Variable(typeof(Date?));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(NullableExpressions<Date>.HasValue(v), CastFromDate(NullableExpressions<Date>.Value(v)), NullableExpressions<bool>.NullValue));
		}
		public override Expression CastFromNullableDateTime(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<DateTime>.HasValue(value), CastFromDateTime(NullableExpressions<DateTime>.Value(value)), NullableExpressions<bool>.NullValue);

			ParameterExpression v = Expression.Variable(typeof(DateTime?));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(NullableExpressions<DateTime>.HasValue(v), CastFromDateTime(NullableExpressions<DateTime>.Value(v)), NullableExpressions<bool>.NullValue));
		}

		public override Expression CastFromInt32(Expression value)
		{
			// The base method computes the bool test, and the Convert lifts it to bool? to match
			// this caster's Type.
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
			// A bool needs no zero test, only lifting to bool?.
			return Expression.Convert(value, NullableCasterType);
		}
		public override Expression CastFromDate(Expression value)
		{
			return Expression.Convert(base.CastFromDate(value), NullableCasterType);
		}
		public override Expression CastFromDateTime(Expression value)
		{
			return Expression.Convert(base.CastFromDateTime(value), NullableCasterType);
		}
		public override Expression CastFromString(Expression value)
		{
			// A string equal to StringCaster.NullString maps to null, and any other string goes
			// through Expressions.ConvertStringToBool and is lifted to bool?.
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(Expression.Equal(value, StringCaster.NullString), NullableExpressions<bool>.NullValue, Expression.Convert(Expressions.ConvertStringToBool(value), NullableCasterType));

			// This temporary keeps a non-trivial string expression from being evaluated once for
			// the null check and again for the conversion.
			ParameterExpression v = Expression.Variable(typeof(string));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(Expression.Equal(v, StringCaster.NullString), NullableExpressions<bool>.NullValue, Expression.Convert(Expressions.ConvertStringToBool(v), NullableCasterType)));
		}
	}
}
