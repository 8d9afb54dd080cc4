/*
 * Builds LINQ expression trees that turn a value of another engine type into a plain bool. Any
 * value unequal to its type's zero constant is true, and a nullable with no value is false. Date
 * and DateTime values are first turned into decimal by Expressions helpers and then tested against
 * the decimal zero. A nullable input that is neither a variable nor a constant is stored once in a
 * block-scoped temporary, so HasValue and Value read the same evaluation.
 */
using IxbeLix.Runtime.Engine.Compiler;
using System;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
	internal class BooleanCaster : ImplicitCaster
	{
		public static readonly Type CasterType = typeof(bool);
		/// <summary>
		/// Shared false constant, used as the result branch when a nullable input has no value.
		/// </summary>
		public static readonly ConstantExpression False = Expression.Constant(false);

		public BooleanCaster(int casterIndex) : base(casterIndex) { }

		public override object Null
		{
			// Default for a missing bool is false, since a plain bool cannot hold null.
			get { return false; }
		}
		public override Type Type
		{
			get { return CasterType; }
		}

		public override Expression CastFromNullableInt64(Expression value)
		{
			// Variables and constants can be read twice with no side effects or repeated work, so
			// the value is tested directly: a long? of 5 gives HasValue true and 5 != 0, so true,
			// while null takes the False branch.
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<long>.HasValue(value), Expression.Not(Expression.Equal(NullableExpressions<long>.Value(value), Int64Caster.Zero)), False);

			// Any other expression, such as a method call, is assigned once to this temporary so
			// HasValue and Value both see one evaluation.
			ParameterExpression v = Expression.Variable(typeof(long?));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(NullableExpressions<long>.HasValue(v), Expression.Not(Expression.Equal(NullableExpressions<long>.Value(v), Int64Caster.Zero)), False));
		}

		public override Expression CastFromNullableDecimal(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<decimal>.HasValue(value), Expression.Not(Expression.Equal(NullableExpressions<decimal>.Value(value), DecimalCaster.Zero)), False);

			ParameterExpression v = Expression.Variable(typeof(decimal?));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(NullableExpressions<decimal>.HasValue(v), Expression.Not(Expression.Equal(NullableExpressions<decimal>.Value(v), DecimalCaster.Zero)), False));
		}
		public override Expression CastFromNullableBoolean(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<bool>.HasValue(value), Expression.Convert(NullableExpressions<bool>.Value(value), CasterType), False);

			ParameterExpression v = Expression.Variable(typeof(bool?));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(NullableExpressions<bool>.HasValue(v), Expression.Convert(NullableExpressions<bool>.Value(v), CasterType), False));
		}

		public override Expression CastFromNullableDate(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<Date>.HasValue(value), Expression.Not(Expression.Equal(Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(value)), DecimalCaster.Zero)), False);

			ParameterExpression v = Expression.Variable(typeof(Date?));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(NullableExpressions<Date>.HasValue(v), Expression.Not(Expression.Equal(Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(v)), DecimalCaster.Zero)), False));
		}
		public override Expression CastFromNullableDateTime(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<DateTime>.HasValue(value), Expression.Not(Expression.Equal(Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(value)), DecimalCaster.Zero)), False);

			ParameterExpression v = Expression.Variable(typeof(DateTime?));
			return Expression.Block(
				new[] { v },
				Expression.Assign(v, value),
				Expression.Condition(NullableExpressions<DateTime>.HasValue(v), Expression.Not(Expression.Equal(Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(v)), DecimalCaster.Zero)), False));
		}

		public override Expression CastFromInt32(Expression value)
		{
			// Nonzero means true: 0 gives false, and -3 gives true.
			return Expression.Not(Expression.Equal(value, Int32Caster.Zero));
		}
		public override Expression CastFromInt64(Expression value)
		{
			return Expression.Not(Expression.Equal(value, Int64Caster.Zero));
		}
		public override Expression CastFromDecimal(Expression value)
		{
			return Expression.Not(Expression.Equal(value, DecimalCaster.Zero));
		}
		public override Expression CastFromDouble(Expression value)
		{
			return Expression.Not(Expression.Equal(value, DoubleCaster.Zero));
		}
		public override Expression CastFromBoolean(Expression value)
		{
			// The value is already bool, so no conversion node is added.
			return value;
		}
		public override Expression CastFromDate(Expression value)
		{
			return Expression.Not(Expression.Equal(Expressions.ConvertDateToDecimal(value), DecimalCaster.Zero));
		}
		public override Expression CastFromDateTime(Expression value)
		{
			return Expression.Not(Expression.Equal(Expressions.ConvertDateTimeToDecimal(value), DecimalCaster.Zero));
		}
		public override Expression CastFromString(Expression value)
		{
			// How a string maps to true or false is decided entirely inside
			// Expressions.ConvertStringToBool.
			return Expressions.ConvertStringToBool(value);
		}
	}
}
