/*
 * Builds expression trees that convert values of other runtime types into a non-nullable DateTime.
 * Numbers are read as day counts added to the engine's minimum date, and booleans choose between
 * the static Zero and One expressions. A nullable input with no value also becomes Zero. Each
 * nullable method either uses a variable or constant input directly or first stores the input in a
 * block-local variable. NullableDateTimeCaster derives from this class and reuses its non-nullable
 * casts.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
	internal class DateTimeCaster : ImplicitCaster
	{
		/// <summary>
		/// Target type reported by Type and used as the Convert target for Date inputs.
		/// </summary>
		public static readonly Type CasterType;

		/// <summary>
		/// Zero is the minimum-date expression and is the result for false and for a missing
		/// nullable value. One is Zero advanced by DoubleCaster.One days and is the result for
		/// true.
		/// </summary>
		public static readonly Expression Zero;
		public static readonly Expression One;

		static DateTimeCaster()
		{
			CasterType = typeof(DateTime);

			Zero = Expressions.IxbeLixMinDateTime;
			// One is built from Zero, so Zero must be assigned first. Swapping these two lines
			// would pass a null expression into DateTimeAddDays.
			One = DateFunctionBase.Expressions.DateTimeAddDays(Zero, DoubleCaster.One);
		}

		public DateTimeCaster(int casterIndex) : base(casterIndex)
		{
		}

		/// <summary>
		/// Stands for null in this non-nullable type, so it is the engine's minimum date rather
		/// than a CLR null. The nullable subclass overrides it with null.
		/// </summary>
		public override object Null { get { return Constants.MinDateTime; } }
		public override Type Type { get { return CasterType; } }

		public override Expression CastFromNullableInt64(Expression value)
		{
			// HasValue and Value both reference the input. A variable or constant can safely
			// appear twice, but any other expression would be evaluated twice, so the block below
			// evaluates it once into valueParameter. Example: a stored 5 yields the minimum date
			// plus 5 days, and an empty value yields Zero.
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<long>.HasValue(value), DateFunctionBase.Expressions.DateTimeAddDays(Expressions.IxbeLixMinDateTime, Expression.Convert(NullableExpressions<long>.Value(value), DoubleCaster.CasterType)), Zero);

			var valueParameter = Expression.Variable(typeof(long?));

			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(NullableExpressions<long>.HasValue(valueParameter), DateFunctionBase.Expressions.DateTimeAddDays(Expressions.IxbeLixMinDateTime, Expression.Convert(NullableExpressions<long>.Value(valueParameter), DoubleCaster.CasterType)), Zero));
		}

		public override Expression CastFromNullableDecimal(Expression value)
		{
			// As in the Int64 path, the day count reaches DateTimeAddDays as a double; here it is
			// produced by ConvertDecimalToDouble.
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<decimal>.HasValue(value), DateFunctionBase.Expressions.DateTimeAddDays(Expressions.IxbeLixMinDateTime, Expressions.ConvertDecimalToDouble(NullableExpressions<decimal>.Value(value))), Zero);

			var valueParameter = Expression.Variable(typeof(decimal?));

			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(NullableExpressions<decimal>.HasValue(valueParameter), DateFunctionBase.Expressions.DateTimeAddDays(Expressions.IxbeLixMinDateTime, Expressions.ConvertDecimalToDouble(NullableExpressions<decimal>.Value(valueParameter))), Zero));
		}

		public override Expression CastFromNullableBoolean(Expression value)
		{
			// The nested condition maps a missing value to Zero, true to One and false to Zero.
			// Null and false therefore give the same date.
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<bool>.HasValue(value), Expression.Condition(NullableExpressions<bool>.Value(value), One, Zero), Zero);

			var valueParameter = Expression.Variable(typeof(bool?));

			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(NullableExpressions<bool>.HasValue(valueParameter), Expression.Condition(NullableExpressions<bool>.Value(valueParameter), One, Zero), Zero));
		}

		public override Expression CastFromNullableDate(Expression value)
		{
			// Converting Date to DateTime relies on a conversion operator defined on Date.
			// Expression.Convert throws while the tree is being built if no such operator exists.
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<Date>.HasValue(value), Expression.Convert(NullableExpressions<Date>.Value(value), CasterType), Zero);

			var valueParameter = Expression.Variable(typeof(Date?));

			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(NullableExpressions<Date>.HasValue(valueParameter), Expression.Convert(NullableExpressions<Date>.Value(valueParameter), CasterType), Zero));
		}

		public override Expression CastFromNullableDateTime(Expression value)
		{
			if (ExpressionFactory.IsVariableOrConstant(value))
				return Expression.Condition(NullableExpressions<DateTime>.HasValue(value), NullableExpressions<DateTime>.Value(value), Zero);

			var valueParameter = Expression.Variable(typeof(DateTime?));

			return Expression.Block(new[] { valueParameter }, Expression.Assign(valueParameter, value), Expression.Condition(NullableExpressions<DateTime>.HasValue(valueParameter), NullableExpressions<DateTime>.Value(valueParameter), Zero));
		}

		public override Expression CastFromInt32(Expression value)
		{
			// Example: an Int32 of 3 is converted to 3.0 and added as days to the minimum date. A
			// value of 0 gives the same date as Zero.
			return DateFunctionBase.Expressions.DateTimeAddDays(Expressions.IxbeLixMinDateTime, Expression.Convert(value, DoubleCaster.CasterType));
		}

		public override Expression CastFromInt64(Expression value)
		{
			return DateFunctionBase.Expressions.DateTimeAddDays(Expressions.IxbeLixMinDateTime, Expression.Convert(value, DoubleCaster.CasterType));
		}

		public override Expression CastFromDecimal(Expression value)
		{
			// Decimal and double inputs go through ConvertDoubleToDateTime rather than calling
			// DateTimeAddDays directly.
			return Expressions.ConvertDoubleToDateTime(Expressions.ConvertDecimalToDouble(value));
		}

		public override Expression CastFromDouble(Expression value)
		{
			return Expressions.ConvertDoubleToDateTime(value);
		}

		public override Expression CastFromBoolean(Expression value)
		{
			return Expression.Condition(value, One, Zero);
		}

		public override Expression CastFromDate(Expression value)
		{
			return Expression.Convert(value, CasterType);
		}

		public override Expression CastFromDateTime(Expression value)
		{
			// The input already has the target type, so it is returned unchanged without adding a
			// Convert node.
			return value;
		}

		public override Expression CastFromString(Expression value)
		{
			return Expressions.ConvertStringToDateTime(value);
		}
	}
}
