/*
 * Lets ElementValue mix directly with byte, char, ushort, DateTime, decimal, double and float
 * values in ordinary C# expressions. Every arithmetic, bitwise and comparison operator reads the
 * wrapped value through ToInternal as the other operand's type, or its nullable form. It then
 * applies the built-in C# operator, so result types, promotion and null handling follow the
 * language rules for that type pair. Conversions into ElementValue pass a lambda that returns the
 * argument to ForPrimitiveValue. Each binary operator comes in both operand orders and in plain
 * and nullable forms, so the ElementValue can sit on either side of an expression.
 */
using System;

namespace IxbeLix.Runtime
{
	public sealed partial class ElementValue
	{
		/// <summary>
		/// The nullable ushort XOR is lifted: if the left operand or the value read through
		/// ToInternal is null, the result is null. Otherwise both are promoted to int, so the
		/// result type is int? rather than ushort?.
		/// </summary>
		public static int? operator ^(ushort? lhs, ElementValue rhs)
		{
			return lhs ^ rhs.ToInternal<ushort?>();
		}

		/// <summary>
		/// Byte XOR promotes both operands to int, so 0x0F against a value read as 0xF0 gives the
		/// int 255, and a caller that needs a byte must cast back.
		/// </summary>
		public static int operator ^(ElementValue lhs, byte rhs)
		{
			return lhs.ToInternal<byte>() ^ rhs;
		}

		public static int operator ^(byte lhs, ElementValue rhs)
		{
			return lhs ^ rhs.ToInternal<byte>();
		}

		/// <summary>
		/// The lifted form yields null when either side is null and an int otherwise, never a
		/// byte?.
		/// </summary>
		public static int? operator ^(ElementValue lhs, byte? rhs)
		{
			return lhs.ToInternal<byte?>() ^ rhs;
		}

		public static int? operator ^(byte? lhs, ElementValue rhs)
		{
			return lhs ^ rhs.ToInternal<byte?>();
		}

		/// <summary>
		/// Char operands are XORed as their UTF-16 code units and the result is an int, not a char:
		/// 'A' (65) with a value read as ' ' (32) gives 97, which becomes 'a' only after an
		/// explicit cast.
		/// </summary>
		public static int operator ^(ElementValue lhs, char rhs)
		{
			return lhs.ToInternal<char>() ^ rhs;
		}

		public static int operator ^(char lhs, ElementValue rhs)
		{
			return lhs ^ rhs.ToInternal<char>();
		}

		/// <summary>
		/// A null on either side gives null; two present chars give their code units XORed as an
		/// int.
		/// </summary>
		public static int? operator ^(ElementValue lhs, char? rhs)
		{
			return lhs.ToInternal<char?>() ^ rhs;
		}

		public static int? operator ^(char? lhs, ElementValue rhs)
		{
			return lhs ^ rhs.ToInternal<char?>();
		}

		/// <summary>
		/// Returns the date part of the value.
		/// </summary>
		/// <returns>The value as a <see cref="DateTime"/> with the time set to midnight.</returns>
		public DateTime ToDate()
		{
			// Reads the value exactly as ToDateTime does, then Date clears the time and keeps the
			// Kind, so a value at 14:30 becomes midnight of the same day.
			return ToDateTime().Date;
		}

		/// <summary>
		/// Returns the date part of the value, or <see langword="null" /> if there is no value.
		/// </summary>
		/// <returns>The date part of the value or <see langword="null" />.</returns>
		public DateTime? ToNullableDate()
		{
			var dateTime = ToNullableDateTime();
			// Only a present value is truncated, because reading .Value on a null DateTime? would
			// throw InvalidOperationException; when absent, the same null is returned below.
			if (dateTime.HasValue)
				return dateTime.Value.Date;
			return dateTime;
		}

		/// <summary>
		/// Returns the value as a <see cref="DateTime"/>.
		/// </summary>
		/// <returns>The value as a <see cref="DateTime"/>.</returns>
		public DateTime ToDateTime()
		{
			return this.ToInternal<DateTime>();
		}

		/// <summary>
		/// Returns the value as a nullable <see cref="DateTime"/>.
		/// </summary>
		/// <returns>The value as a nullable <see cref="DateTime"/>.</returns>
		public DateTime? ToNullableDateTime()
		{
			return this.ToInternal<DateTime?>();
		}

		/// <summary>
		/// Both this conversion and the DateTime? one are implicit, so assigning an ElementValue to
		/// either kind of variable calls ToDateTime or ToNullableDateTime without a cast.
		/// </summary>
		public static implicit operator DateTime(ElementValue value)
		{
			return value.ToDateTime();
		}

		public static implicit operator DateTime?(ElementValue value)
		{
			return value.ToNullableDateTime();
		}

		public static implicit operator ElementValue(DateTime value)
		{
			// The lambda captures the parameter, which is a copy of the caller's struct, so it
			// returns the DateTime passed in here even if the caller's variable changes later.
			return ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(DateTime? value)
		{
			// The captured value may be null and is handed on as it is.
			return ForPrimitiveValue(() => value);
		}

		public static bool operator >(ElementValue lhs, DateTime rhs)
		{
			return lhs.ToInternal<DateTime>() > rhs;
		}

		public static bool operator >(DateTime lhs, ElementValue rhs)
		{
			return lhs > rhs.ToInternal<DateTime>();
		}

		/// <summary>
		/// Lifted comparison: if either side is null the result is false rather than an exception,
		/// so with a null rhs both &gt; and &lt;= return false.
		/// </summary>
		public static bool operator >(ElementValue lhs, DateTime? rhs)
		{
			return lhs.ToInternal<DateTime?>() > rhs;
		}

		public static bool operator >(DateTime? lhs, ElementValue rhs)
		{
			return lhs > rhs.ToInternal<DateTime?>();
		}

		public static bool operator <(ElementValue lhs, DateTime rhs)
		{
			return lhs.ToInternal<DateTime>() < rhs;
		}

		public static bool operator <(DateTime lhs, ElementValue rhs)
		{
			return lhs < rhs.ToInternal<DateTime>();
		}

		public static bool operator <(ElementValue lhs, DateTime? rhs)
		{
			return lhs.ToInternal<DateTime?>() < rhs;
		}

		public static bool operator <(DateTime? lhs, ElementValue rhs)
		{
			return lhs < rhs.ToInternal<DateTime?>();
		}

		public static bool operator >=(ElementValue lhs, DateTime rhs)
		{
			return lhs.ToInternal<DateTime>() >= rhs;
		}

		public static bool operator >=(DateTime lhs, ElementValue rhs)
		{
			return lhs >= rhs.ToInternal<DateTime>();
		}

		public static bool operator >=(ElementValue lhs, DateTime? rhs)
		{
			// Even two nulls give false for >= and <=, so a null is neither >= nor <= another
			// null.
			return lhs.ToInternal<DateTime?>() >= rhs;
		}

		public static bool operator >=(DateTime? lhs, ElementValue rhs)
		{
			return lhs >= rhs.ToInternal<DateTime?>();
		}

		public static bool operator <=(ElementValue lhs, DateTime rhs)
		{
			return lhs.ToInternal<DateTime>() <= rhs;
		}

		public static bool operator <=(DateTime lhs, ElementValue rhs)
		{
			return lhs <= rhs.ToInternal<DateTime>();
		}

		public static bool operator <=(ElementValue lhs, DateTime? rhs)
		{
			return lhs.ToInternal<DateTime?>() <= rhs;
		}

		public static bool operator <=(DateTime? lhs, ElementValue rhs)
		{
			return lhs <= rhs.ToInternal<DateTime?>();
		}

		/// <summary>
		/// Returns the value as a <see langword="decimal" />.
		/// </summary>
		/// <returns>The value as a <see langword="decimal" />.</returns>
		public decimal ToDecimal()
		{
			// The implicit decimal conversion below goes through this method, while the double and
			// float conversions call ToInternal directly; both routes end at ToInternal.
			return this.ToInternal<decimal>();
		}

		/// <summary>
		/// Returns the value as a nullable <see langword="decimal" />.
		/// </summary>
		/// <returns>The value as a nullable <see langword="decimal" />.</returns>
		public decimal? ToNullableDecimal()
		{
			return this.ToInternal<decimal?>();
		}

		public static implicit operator decimal(ElementValue value)
		{
			return value.ToDecimal();
		}

		public static implicit operator decimal?(ElementValue value)
		{
			return value.ToNullableDecimal();
		}

		public static implicit operator double(ElementValue value)
		{
			// Because this conversion is implicit, assigning an ElementValue to a double reads it
			// with ToInternal<double> with no named helper in between.
			return value.ToInternal<double>();
		}

		public static implicit operator double?(ElementValue value)
		{
			return value.ToInternal<double?>();
		}

		public static implicit operator float(ElementValue value)
		{
			return value.ToInternal<float>();
		}

		public static implicit operator float?(ElementValue value)
		{
			return value.ToInternal<float?>();
		}

		public static implicit operator ElementValue(decimal value)
		{
			// The argument is captured by value in the lambda, as with the DateTime conversions
			// above.
			return ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(decimal? value)
		{
			return ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(double value)
		{
			return ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(double? value)
		{
			return ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(float value)
		{
			return ForPrimitiveValue(() => value);
		}

		public static implicit operator ElementValue(float? value)
		{
			return ForPrimitiveValue(() => value);
		}

		public static decimal operator +(ElementValue lhs, decimal rhs)
		{
			// Decimal addition throws OverflowException when the sum passes decimal.MaxValue
			// instead of wrapping or saturating.
			return lhs.ToInternal<decimal>() + rhs;
		}

		public static decimal operator +(decimal lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<decimal>();
		}

		public static decimal? operator +(ElementValue lhs, decimal? rhs)
		{
			return lhs.ToInternal<decimal?>() + rhs;
		}

		public static decimal? operator +(decimal? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<decimal?>();
		}

		public static double operator +(ElementValue lhs, double rhs)
		{
			// Double addition never throws: a sum past double.MaxValue becomes positive infinity.
			return lhs.ToInternal<double>() + rhs;
		}

		public static double operator +(double lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<double>();
		}

		public static double? operator +(ElementValue lhs, double? rhs)
		{
			return lhs.ToInternal<double?>() + rhs;
		}

		public static double? operator +(double? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<double?>();
		}

		public static float operator +(ElementValue lhs, float rhs)
		{
			// The value is read as float, so the sum is rounded to float precision: a value read
			// as 16777216f plus 1f stays 16777216f.
			return lhs.ToInternal<float>() + rhs;
		}

		public static float operator +(float lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<float>();
		}

		public static float? operator +(ElementValue lhs, float? rhs)
		{
			// If either operand is null the nullable overloads return null instead of throwing.
			return lhs.ToInternal<float?>() + rhs;
		}

		public static float? operator +(float? lhs, ElementValue rhs)
		{
			return lhs + rhs.ToInternal<float?>();
		}

		public static decimal operator -(ElementValue lhs, decimal rhs)
		{
			return lhs.ToInternal<decimal>() - rhs;
		}

		public static decimal operator -(decimal lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<decimal>();
		}

		public static decimal? operator -(ElementValue lhs, decimal? rhs)
		{
			return lhs.ToInternal<decimal?>() - rhs;
		}

		public static decimal? operator -(decimal? lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<decimal?>();
		}

		public static double operator -(ElementValue lhs, double rhs)
		{
			return lhs.ToInternal<double>() - rhs;
		}

		public static double operator -(double lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<double>();
		}

		public static double? operator -(ElementValue lhs, double? rhs)
		{
			return lhs.ToInternal<double?>() - rhs;
		}

		public static double? operator -(double? lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<double?>();
		}

		public static float operator -(ElementValue lhs, float rhs)
		{
			return lhs.ToInternal<float>() - rhs;
		}

		public static float operator -(float lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<float>();
		}

		public static float? operator -(ElementValue lhs, float? rhs)
		{
			return lhs.ToInternal<float?>() - rhs;
		}

		public static float? operator -(float? lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<float?>();
		}

		public static decimal operator *(ElementValue lhs, decimal rhs)
		{
			return lhs.ToInternal<decimal>() * rhs;
		}

		public static decimal operator *(decimal lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<decimal>();
		}

		public static decimal? operator *(ElementValue lhs, decimal? rhs)
		{
			return lhs.ToInternal<decimal?>() * rhs;
		}

		public static decimal? operator *(decimal? lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<decimal?>();
		}

		public static double operator *(ElementValue lhs, double rhs)
		{
			return lhs.ToInternal<double>() * rhs;
		}

		public static double operator *(double lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<double>();
		}

		public static double? operator *(ElementValue lhs, double? rhs)
		{
			return lhs.ToInternal<double?>() * rhs;
		}

		public static double? operator *(double? lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<double?>();
		}

		public static float operator *(ElementValue lhs, float rhs)
		{
			return lhs.ToInternal<float>() * rhs;
		}

		public static float operator *(float lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<float>();
		}

		public static float? operator *(ElementValue lhs, float? rhs)
		{
			return lhs.ToInternal<float?>() * rhs;
		}

		public static float? operator *(float? lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<float?>();
		}

		public static decimal operator /(ElementValue lhs, decimal rhs)
		{
			// Decimal division by zero throws DivideByZeroException, whichever side the
			// ElementValue is on.
			return lhs.ToInternal<decimal>() / rhs;
		}

		public static decimal operator /(decimal lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<decimal>();
		}

		public static decimal? operator /(ElementValue lhs, decimal? rhs)
		{
			return lhs.ToInternal<decimal?>() / rhs;
		}

		public static decimal? operator /(decimal? lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<decimal?>();
		}

		public static double operator /(ElementValue lhs, double rhs)
		{
			// Double division by zero does not throw: 1.0 / 0.0 gives positive infinity and 0.0 /
			// 0.0 gives NaN.
			return lhs.ToInternal<double>() / rhs;
		}

		public static double operator /(double lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<double>();
		}

		public static double? operator /(ElementValue lhs, double? rhs)
		{
			// With a null on either side the result is null, so the zero-divisor rules apply only
			// when both sides have values.
			return lhs.ToInternal<double?>() / rhs;
		}

		public static double? operator /(double? lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<double?>();
		}

		public static float operator /(ElementValue lhs, float rhs)
		{
			return lhs.ToInternal<float>() / rhs;
		}

		public static float operator /(float lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<float>();
		}

		public static float? operator /(ElementValue lhs, float? rhs)
		{
			return lhs.ToInternal<float?>() / rhs;
		}

		public static float? operator /(float? lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<float?>();
		}

		public static decimal operator %(ElementValue lhs, decimal rhs)
		{
			// Decimal remainder by zero throws DivideByZeroException, and the result takes the
			// dividend's sign, so -7m % 3m is -1m.
			return lhs.ToInternal<decimal>() % rhs;
		}

		public static decimal operator %(decimal lhs, ElementValue rhs)
		{
			return lhs % rhs.ToInternal<decimal>();
		}

		public static decimal? operator %(ElementValue lhs, decimal? rhs)
		{
			return lhs.ToInternal<decimal?>() % rhs;
		}

		public static decimal? operator %(decimal? lhs, ElementValue rhs)
		{
			return lhs % rhs.ToInternal<decimal?>();
		}

		public static double operator %(ElementValue lhs, double rhs)
		{
			// Double remainder by zero gives NaN rather than throwing, and the sign follows the
			// dividend: 7.5 % -2.0 is 1.5.
			return lhs.ToInternal<double>() % rhs;
		}

		public static double operator %(double lhs, ElementValue rhs)
		{
			return lhs % rhs.ToInternal<double>();
		}

		public static double? operator %(ElementValue lhs, double? rhs)
		{
			return lhs.ToInternal<double?>() % rhs;
		}

		public static double? operator %(double? lhs, ElementValue rhs)
		{
			return lhs % rhs.ToInternal<double?>();
		}

		public static float operator %(ElementValue lhs, float rhs)
		{
			return lhs.ToInternal<float>() % rhs;
		}

		public static float operator %(float lhs, ElementValue rhs)
		{
			return lhs % rhs.ToInternal<float>();
		}

		public static float? operator %(ElementValue lhs, float? rhs)
		{
			return lhs.ToInternal<float?>() % rhs;
		}

		public static float? operator %(float? lhs, ElementValue rhs)
		{
			return lhs % rhs.ToInternal<float?>();
		}

		public static bool operator >(ElementValue lhs, decimal rhs)
		{
			// Decimals compare by value regardless of scale, so a value read as 0.30m is not
			// greater than 0.3m.
			return lhs.ToInternal<decimal>() > rhs;
		}

		public static bool operator >(decimal lhs, ElementValue rhs)
		{
			return lhs > rhs.ToInternal<decimal>();
		}

		public static bool operator >(ElementValue lhs, decimal? rhs)
		{
			return lhs.ToInternal<decimal?>() > rhs;
		}

		public static bool operator >(decimal? lhs, ElementValue rhs)
		{
			return lhs > rhs.ToInternal<decimal?>();
		}

		public static bool operator >(ElementValue lhs, double rhs)
		{
			// If either double is NaN every comparison returns false, so a NaN value is neither
			// greater nor less than any number.
			return lhs.ToInternal<double>() > rhs;
		}

		public static bool operator >(double lhs, ElementValue rhs)
		{
			return lhs > rhs.ToInternal<double>();
		}

		public static bool operator >(ElementValue lhs, double? rhs)
		{
			return lhs.ToInternal<double?>() > rhs;
		}

		public static bool operator >(double? lhs, ElementValue rhs)
		{
			return lhs > rhs.ToInternal<double?>();
		}

		public static bool operator >(ElementValue lhs, float rhs)
		{
			// The value is read as float, so two numbers that differ only beyond float precision
			// compare as equal here.
			return lhs.ToInternal<float>() > rhs;
		}

		public static bool operator >(float lhs, ElementValue rhs)
		{
			return lhs > rhs.ToInternal<float>();
		}

		public static bool operator >(ElementValue lhs, float? rhs)
		{
			return lhs.ToInternal<float?>() > rhs;
		}

		public static bool operator >(float? lhs, ElementValue rhs)
		{
			return lhs > rhs.ToInternal<float?>();
		}

		public static bool operator <(ElementValue lhs, decimal rhs)
		{
			return lhs.ToInternal<decimal>() < rhs;
		}

		public static bool operator <(decimal lhs, ElementValue rhs)
		{
			return lhs < rhs.ToInternal<decimal>();
		}

		public static bool operator <(ElementValue lhs, decimal? rhs)
		{
			// As with the other nullable comparisons, a null on either side makes < return false.
			return lhs.ToInternal<decimal?>() < rhs;
		}
	}
}
