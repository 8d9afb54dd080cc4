/*
 * Builds expression trees that turn values of the supported types into strings. Nullable inputs
 * give a null string when they hold no value. Booleans become the constants "true" or "false",
 * numbers and dates go through the matching Expressions conversion helper, and a string passes
 * through as is. Each nullable cast has the same shape: it reads the input directly when it is a
 * variable or constant, and otherwise goes through a temporary.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Repository;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
	internal sealed class StringCaster : ImplicitCaster
	{
		public static readonly Type CasterType = typeof(string);
		public static readonly ConstantExpression TrueString = Expression.Constant("true");
		public static readonly ConstantExpression FalseString = Expression.Constant("false");
		/// <summary>
		/// Typed as string so both branches of each Condition have the same type; a plain null
		/// constant would be typed object, and Expression.Condition would reject the mismatch.
		/// </summary>
		public static readonly ConstantExpression NullString = Expression.Constant(null, typeof(string));
		
		public StringCaster(int casterIndex) : base(casterIndex) {}

		public override object Null
		{
			get {return null;}
		}

		public override Type Type
		{
			get { return CasterType;}
		}

		#region Cast from Nullable<> Expressions

		public override Expression CastFromNullableInt64(Expression value)
		{
			// A variable or constant can be read twice, for HasValue and Value, without side
			// effects or double work. Anything else, such as a method call, is first stored in a
			// temporary so it is evaluated once.
			if (ExpressionFactory.IsVariableOrConstant(value))
			{
				return Expression.Condition(
					NullableExpressions<long>.HasValue(value),
					Expressions.ConvertInt64ToString(NullableExpressions<long>.Value(value)),
					NullString);
			}
			else
			{
				// The temporary has the input's nullable type so Expression.Assign accepts the
				// value.
				var variable = Expression.Variable(typeof(long?));
				return Expression.Block(new[] {variable},
					Expression.Assign(variable, value),
					Expression.Condition(
						NullableExpressions<long>.HasValue(variable),
						Expressions.ConvertInt64ToString(NullableExpressions<long>.Value(variable)),
						NullString));
			}
		}

		/// <summary>
		/// Same shape as the Int64 cast, using decimal? and the decimal conversion.
		/// </summary>
		public override Expression CastFromNullableDecimal(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
			{
				return Expression.Condition(
					NullableExpressions<decimal>.HasValue(value),
					Expressions.ConvertDecimalToString(NullableExpressions<decimal>.Value(value)),
					NullString);
			}
			else
			{
				var variable = Expression.Variable(typeof(decimal?));
				return Expression.Block(new[] {variable},
					Expression.Assign(variable, value),
					Expression.Condition(
						NullableExpressions<decimal>.HasValue(variable),
						Expressions.ConvertDecimalToString(NullableExpressions<decimal>.Value(variable)),
						NullString));
			}
		}

		public override Expression CastFromNullableBoolean(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
			{
				// Nested conditions: a value of true gives "true", false gives "false", and no
				// value gives a null string.
				return Expression.Condition(
					NullableExpressions<bool>.HasValue(value),
					Expression.Condition(NullableExpressions<bool>.Value(value), TrueString, FalseString),
					NullString);
			}
			else
			{
				var variable = Expression.Variable(typeof(bool?));
				return Expression.Block(new[] { variable },
					Expression.Assign(variable, value),
					Expression.Condition(
						NullableExpressions<bool>.HasValue(variable),
						Expression.Condition(NullableExpressions<bool>.Value(variable), TrueString, FalseString),
						NullString));
			}
		}

		public override Expression CastFromNullableDate(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
			{
				return Expression.Condition(
					NullableExpressions<Date>.HasValue(value),
					Expressions.ConvertDateToString(NullableExpressions<Date>.Value(value)),
					NullString);
			}
			else
			{
				var variable = Expression.Variable(typeof(Date?));
				return Expression.Block(new[] {variable},
					Expression.Assign(variable, value),
					Expression.Condition(
						NullableExpressions<Date>.HasValue(variable),
						Expressions.ConvertDateToString(NullableExpressions<Date>.Value(variable)),
						NullString));
			}
		}

		public override Expression CastFromNullableDateTime(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
			{
				return Expression.Condition(
					NullableExpressions<DateTime>.HasValue(value),
					Expressions.ConvertDateTimeToString(NullableExpressions<DateTime>.Value(value)),
					NullString);
			}
			else
			{
				var variable = Expression.Variable(typeof(DateTime?));
				return Expression.Block(new[] {variable},
					Expression.Assign(variable, value),
					Expression.Condition(
						NullableExpressions<DateTime>.HasValue(variable),
						Expressions.ConvertDateTimeToString(NullableExpressions<DateTime>.Value(variable)),
						NullString));
			}
		}

		#endregion

		#region Cast from Primitive Expressions

		public override Expression CastFromInt32(Expression value)
		{
			return Expressions.ConvertInt32ToString(value);
		}

		public override Expression CastFromInt64(Expression value)
		{
			return Expressions.ConvertInt64ToString(value);
		}

		public override Expression CastFromDecimal(Expression value)
		{
			return Expressions.ConvertDecimalToString(value);
		}

		public override Expression CastFromDouble(Expression value)
		{
			return Expressions.ConvertDoubleToString(value);
		}

		/// <summary>
		/// The value must be a bool expression, as it is used directly as the Condition test.
		/// </summary>
		public override Expression CastFromBoolean(Expression value)
		{
			return Expression.Condition(value, TrueString, FalseString);
		}

		public override Expression CastFromDate(Expression value)
		{
			return Expressions.ConvertDateToString(value);
		}

		public override Expression CastFromDateTime(Expression value)
		{
			return Expressions.ConvertDateTimeToString(value);
		}

		public override Expression CastFromString(Expression value)
		{
			// Already a string, so the expression is returned unchanged with no conversion node.
			return value;
		}

		#endregion
	}

}
