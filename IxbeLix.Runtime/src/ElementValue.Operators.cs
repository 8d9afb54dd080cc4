/*
 * Defines subtraction, multiplication and division between an ElementValue and a plain or nullable
 * long, int, short, ulong, uint, ushort, byte or char, with the ElementValue on either side. Each
 * operator turns the ElementValue into the matching primitive through ToInternal<T>() and then
 * applies the built-in C# operator, so overflow, truncation and divide-by-zero follow the language
 * rules for that type. Short, ushort, byte and char operands are promoted to int, so those
 * overloads return int or int?. The nullable overloads return null as soon as either side lacks a
 * value. One extra addition overload takes a char? on the left.
 */
using System;

namespace IxbeLix.Runtime
{
	public sealed partial class ElementValue
	{
		#region Numeric Operator Overloads

		#region long Overloads

		#region ElementValue Left

		/// <summary>
		/// Converts lhs with ToInternal&lt;long&gt;() and subtracts in long arithmetic. In the
		/// default unchecked context the result wraps: if lhs yields long.MinValue and rhs is 1,
		/// the result is long.MaxValue. With overflow checking enabled it throws OverflowException.
		/// </summary>
		public static long operator -(ElementValue lhs, long rhs)
		{
			return lhs.ToInternal<long>() - rhs;
		}

		/// <summary>
		/// The product wraps on overflow in an unchecked context. For example, long.MaxValue * 2
		/// gives -2.
		/// </summary>
		public static long operator *(ElementValue lhs, long rhs)
		{
			return lhs.ToInternal<long>() * rhs;
		}

		/// <summary>
		/// Integer division truncates toward zero, so a value of -7 divided by 2 gives -3, not -4.
		/// An rhs of 0 throws DivideByZeroException.
		/// </summary>
		public static long operator /(ElementValue lhs, long rhs)
		{
			return lhs.ToInternal<long>() / rhs;
		}

		#endregion

		#region longs Right

		/// <summary>
		/// Mirrors the ElementValue-left overload but keeps operand order. If rhs yields 3, then 10
		/// - rhs is 7, not -7.
		/// </summary>
		public static long operator -(long lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<long>();
		}

		public static long operator *(long lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<long>();
		}

		/// <summary>
		/// Here the ElementValue is the divisor, so a zero produced by ToInternal&lt;long&gt;()
		/// throws DivideByZeroException.
		/// </summary>
		public static long operator /(long lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<long>();
		}

		#endregion

		#endregion

		#region int Overloads

		#region ElementValue Left

		/// <summary>
		/// An expression such as value - 5 binds to this overload, because the literal 5 is an int
		/// and matches exactly. Write 5L to reach the long version.
		/// </summary>
		public static int operator -(ElementValue lhs, int rhs)
		{
			return lhs.ToInternal<int>() - rhs;
		}

		public static int operator *(ElementValue lhs, int rhs)
		{
			return lhs.ToInternal<int>() * rhs;
		}

		/// <summary>
		/// Truncating int division. For example, 9 / 4 gives 2, and a zero rhs throws
		/// DivideByZeroException.
		/// </summary>
		public static int operator /(ElementValue lhs, int rhs)
		{
			return lhs.ToInternal<int>() / rhs;
		}

		#endregion

		#region ints Right

		/// <summary>
		/// Operand order is preserved, so the int on the left is the minuend.
		/// </summary>
		public static int operator -(int lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<int>();
		}

		public static int operator *(int lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<int>();
		}

		public static int operator /(int lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<int>();
		}

		#endregion

		#endregion

		#region short Overloads

		#region ElementValue Left

		/// <summary>
		/// C# promotes both short operands to int before subtracting, so the return type is int.
		/// The difference cannot overflow: -32768 - 32767 = -65535 still fits.
		/// </summary>
		public static int operator -(ElementValue lhs, short rhs)
		{
			return lhs.ToInternal<short>() - rhs;
		}

		/// <summary>
		/// The product of two shorts always fits in int. The largest magnitude is -32768 * -32768 =
		/// 1073741824, below int.MaxValue.
		/// </summary>
		public static int operator *(ElementValue lhs, short rhs)
		{
			return lhs.ToInternal<short>() * rhs;
		}

		/// <summary>
		/// Division is done in int after promotion. -32768 / -1 therefore yields 32768 rather than
		/// overflowing short.
		/// </summary>
		public static int operator /(ElementValue lhs, short rhs)
		{
			return lhs.ToInternal<short>() / rhs;
		}

		#endregion

		#region shorts Right

		/// <summary>
		/// Same promotion to int as the ElementValue-left short overloads. Only the operand order
		/// differs.
		/// </summary>
		public static int operator -(short lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<short>();
		}

		public static int operator *(short lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<short>();
		}

		public static int operator /(short lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<short>();
		}

		#endregion

		#endregion

		#region ulong Overloads

		#region ElementValue Left

		/// <summary>
		/// Stays in ulong, so subtraction below zero wraps in an unchecked context. For example, 3
		/// - 5 gives 18446744073709551614.
		/// </summary>
		public static ulong operator -(ElementValue lhs, ulong rhs)
		{
			return lhs.ToInternal<ulong>() - rhs;
		}

		public static ulong operator *(ElementValue lhs, ulong rhs)
		{
			return lhs.ToInternal<ulong>() * rhs;
		}

		/// <summary>
		/// Unsigned division truncates. A zero rhs throws DivideByZeroException.
		/// </summary>
		public static ulong operator /(ElementValue lhs, ulong rhs)
		{
			return lhs.ToInternal<ulong>() / rhs;
		}

		#endregion

		#region ulongs Right

		/// <summary>
		/// Operand order is preserved, so a small lhs minus a larger converted rhs wraps the same
		/// way as 3 - 5 above.
		/// </summary>
		public static ulong operator -(ulong lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<ulong>();
		}

		public static ulong operator *(ulong lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<ulong>();
		}

		public static ulong operator /(ulong lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<ulong>();
		}

		#endregion

		#endregion

		#region uint Overloads

		#region ElementValue Left

		/// <summary>
		/// uint arithmetic is not promoted to a signed type, so 2 - 5 wraps to 4294967293 in an
		/// unchecked context.
		/// </summary>
		public static uint operator -(ElementValue lhs, uint rhs)
		{
			return lhs.ToInternal<uint>() - rhs;
		}

		public static uint operator *(ElementValue lhs, uint rhs)
		{
			return lhs.ToInternal<uint>() * rhs;
		}

		/// <summary>
		/// A zero rhs throws DivideByZeroException.
		/// </summary>
		public static uint operator /(ElementValue lhs, uint rhs)
		{
			return lhs.ToInternal<uint>() / rhs;
		}

		#endregion

		#region uints Right

		/// <summary>
		/// Mirrors the ElementValue-left uint subtraction with the operands swapped. Wrapping rules
		/// are the same.
		/// </summary>
		public static uint operator -(uint lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<uint>();
		}

		public static uint operator *(uint lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<uint>();
		}

		public static uint operator /(uint lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<uint>();
		}

		#endregion

		#endregion

		#region ushort Overloads

		#region ElementValue Left

		/// <summary>
		/// ushort operands are promoted to int, so a negative difference is returned as is: 0 -
		/// 65535 gives -65535 instead of wrapping.
		/// </summary>
		public static int operator -(ElementValue lhs, ushort rhs)
		{
			return lhs.ToInternal<ushort>() - rhs;
		}

		/// <summary>
		/// Unlike the short case, this int product can overflow. 65535 * 65535 = 4294836225 exceeds
		/// int.MaxValue and wraps to -131071 in an unchecked context.
		/// </summary>
		public static int operator *(ElementValue lhs, ushort rhs)
		{
			return lhs.ToInternal<ushort>() * rhs;
		}

		public static int operator /(ElementValue lhs, ushort rhs)
		{
			return lhs.ToInternal<ushort>() / rhs;
		}

		#endregion

		#region ushorts Right

		/// <summary>
		/// Same int promotion and sign behaviour as the ElementValue-left ushort overloads.
		/// </summary>
		public static int operator -(ushort lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<ushort>();
		}

		public static int operator *(ushort lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<ushort>();
		}

		public static int operator /(ushort lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<ushort>();
		}

		#endregion

		#endregion

		#region byte Overloads

		#region ElementValue Left

		/// <summary>
		/// byte operands are promoted to int. The extremes fit easily: 255 * 255 = 65025 and 0 -
		/// 255 = -255.
		/// </summary>
		public static int operator -(ElementValue lhs, byte rhs)
		{
			return lhs.ToInternal<byte>() - rhs;
		}

		public static int operator *(ElementValue lhs, byte rhs)
		{
			return lhs.ToInternal<byte>() * rhs;
		}

		public static int operator /(ElementValue lhs, byte rhs)
		{
			return lhs.ToInternal<byte>() / rhs;
		}

		#endregion

		#region bytes Right

		/// <summary>
		/// Operand order is preserved, and the byte result range matches the ElementValue-left byte
		/// overloads.
		/// </summary>
		public static int operator -(byte lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<byte>();
		}

		public static int operator *(byte lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<byte>();
		}

		public static int operator /(byte lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<byte>();
		}

		#endregion

		#endregion

		#region char Overloads

		#region ElementValue Left

		/// <summary>
		/// char operands take part as their UTF-16 code unit values, promoted to int. If
		/// ToInternal&lt;char&gt;() yields 'z' and rhs is 'a', the result is 25.
		/// </summary>
		public static int operator -(ElementValue lhs, char rhs)
		{
			return lhs.ToInternal<char>() - rhs;
		}

		/// <summary>
		/// The range is the same as ushort: 65535 * 65535 overflows int.
		/// </summary>
		public static int operator *(ElementValue lhs, char rhs)
		{
			return lhs.ToInternal<char>() * rhs;
		}

		public static int operator /(ElementValue lhs, char rhs)
		{
			return lhs.ToInternal<char>() / rhs;
		}

		#endregion

		#region chars Right

		public static int operator -(char lhs, ElementValue rhs)
		{
			return lhs - rhs.ToInternal<char>();
		}

		public static int operator *(char lhs, ElementValue rhs)
		{
			return lhs * rhs.ToInternal<char>();
		}

		/// <summary>
		/// Integer division of code units. A zero rhs code unit throws DivideByZeroException.
		/// </summary>
		public static int operator /(char lhs, ElementValue rhs)
		{
			return lhs / rhs.ToInternal<char>();
		}

		#endregion

		#endregion

		#endregion

		#region Nullable<long> Overloads

		#region ElementValue Left

		/// <summary>
		/// Lifted subtraction: ToInternal&lt;long?&gt;() runs first. A missing value on either side
		/// gives null instead of an exception.
		/// </summary>
		public static long? operator -(ElementValue lhs, long? rhs)
		{
			var leftValue = lhs.ToInternal<long?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		/// <summary>
		/// Null propagates like the subtraction overload. When both sides have values, the long
		/// product wraps on overflow in an unchecked context.
		/// </summary>
		public static long? operator *(ElementValue lhs, long? rhs)
		{
			var leftValue = lhs.ToInternal<long?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		/// <summary>
		/// The null test comes before the division, so a null lhs with a zero rhs returns null.
		/// Only two present values with a zero divisor throw DivideByZeroException.
		/// </summary>
		public static long? operator /(ElementValue lhs, long? rhs)
		{
			var leftValue = lhs.ToInternal<long?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#region Nullable<long>s Right

		/// <summary>
		/// rhs.ToInternal&lt;long?&gt;() is called even when lhs is null, so any work or exception
		/// inside it happens before null is returned.
		/// </summary>
		public static long? operator -(long? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<long?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static long? operator *(long? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<long?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		public static long? operator /(long? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<long?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#endregion

		#region Nullable<int> Overloads

		#region ElementValue Left

		/// <summary>
		/// Behaves like the long? overloads but computes in int, so int.MinValue - 1 wraps to
		/// int.MaxValue in an unchecked context.
		/// </summary>
		public static int? operator -(ElementValue lhs, int? rhs)
		{
			var leftValue = lhs.ToInternal<int?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static int? operator *(ElementValue lhs, int? rhs)
		{
			var leftValue = lhs.ToInternal<int?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		/// <summary>
		/// The null check runs first, then truncating division. Two present values with a zero
		/// divisor throw DivideByZeroException.
		/// </summary>
		public static int? operator /(ElementValue lhs, int? rhs)
		{
			var leftValue = lhs.ToInternal<int?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#region Nullable<int>s Right

		/// <summary>
		/// As with the other right-side overloads, rhs is converted before the null test.
		/// </summary>
		public static int? operator -(int? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<int?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static int? operator *(int? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<int?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		public static int? operator /(int? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<int?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#endregion

		#region Nullable<short> Overloads

		#region ElementValue Left

		/// <summary>
		/// The expression leftValue.Value - rightValue.Value is an int, which converts implicitly
		/// to int?. A short? pair therefore never narrows back to short.
		/// </summary>
		public static int? operator -(ElementValue lhs, short? rhs)
		{
			var leftValue = lhs.ToInternal<short?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static int? operator *(ElementValue lhs, short? rhs)
		{
			var leftValue = lhs.ToInternal<short?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		/// <summary>
		/// -32768 / -1 yields 32768 here, since the division happens in int.
		/// </summary>
		public static int? operator /(ElementValue lhs, short? rhs)
		{
			var leftValue = lhs.ToInternal<short?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#region Nullable<short>s Right

		/// <summary>
		/// Same null handling and int promotion as the ElementValue-left short? overloads.
		/// </summary>
		public static int? operator -(short? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<short?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static int? operator *(short? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<short?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		public static int? operator /(short? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<short?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#endregion

		#region Nullable<ulong> Overloads

		#region ElementValue Left

		/// <summary>
		/// The result stays unsigned: when both values are present, 3 - 5 wraps to
		/// 18446744073709551614 in an unchecked context.
		/// </summary>
		public static ulong? operator -(ElementValue lhs, ulong? rhs)
		{
			var leftValue = lhs.ToInternal<ulong?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static ulong? operator *(ElementValue lhs, ulong? rhs)
		{
			var leftValue = lhs.ToInternal<ulong?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		/// <summary>
		/// A null on either side returns null. Otherwise a zero divisor throws
		/// DivideByZeroException.
		/// </summary>
		public static ulong? operator /(ElementValue lhs, ulong? rhs)
		{
			var leftValue = lhs.ToInternal<ulong?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#region Nullable<ulong>s Right

		/// <summary>
		/// rhs is converted through ToInternal&lt;ulong?&gt;() before the null test, and the
		/// subtraction wraps like the ElementValue-left version.
		/// </summary>
		public static ulong? operator -(ulong? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<ulong?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static ulong? operator *(ulong? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<ulong?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		public static ulong? operator /(ulong? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<ulong?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#endregion

		#region Nullable<uint> Overloads

		#region ElementValue Left

		/// <summary>
		/// Stays in uint, so a present 2 minus a present 5 gives 4294967293 in an unchecked
		/// context.
		/// </summary>
		public static uint? operator -(ElementValue lhs, uint? rhs)
		{
			var leftValue = lhs.ToInternal<uint?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static uint? operator *(ElementValue lhs, uint? rhs)
		{
			var leftValue = lhs.ToInternal<uint?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		/// <summary>
		/// The null check comes before the division, so zero is only a problem when both values are
		/// present.
		/// </summary>
		public static uint? operator /(ElementValue lhs, uint? rhs)
		{
			var leftValue = lhs.ToInternal<uint?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#region Nullable<uint>s Right

		/// <summary>
		/// Mirrors the ElementValue-left uint? subtraction with the operands swapped.
		/// </summary>
		public static uint? operator -(uint? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<uint?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static uint? operator *(uint? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<uint?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		public static uint? operator /(uint? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<uint?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#endregion

		#region Nullable<ushort> Overloads

		#region ElementValue Left

		/// <summary>
		/// Promoted to int after the null check, so the result can be negative: 0 - 65535 gives
		/// -65535.
		/// </summary>
		public static int? operator -(ElementValue lhs, ushort? rhs)
		{
			var leftValue = lhs.ToInternal<ushort?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		/// <summary>
		/// Two present values of 65535 give 4294836225, which overflows int and wraps to -131071 in
		/// an unchecked context.
		/// </summary>
		public static int? operator *(ElementValue lhs, ushort? rhs)
		{
			var leftValue = lhs.ToInternal<ushort?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		public static int? operator /(ElementValue lhs, ushort? rhs)
		{
			var leftValue = lhs.ToInternal<ushort?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#region Nullable<ushort>s Right

		/// <summary>
		/// Same null handling and int promotion as the ElementValue-left ushort? overloads.
		/// </summary>
		public static int? operator -(ushort? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<ushort?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static int? operator *(ushort? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<ushort?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		public static int? operator /(ushort? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<ushort?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#endregion

		#region Nullable<byte> Overloads

		#region ElementValue Left

		/// <summary>
		/// byte? values are promoted to int once both are present. Results span -255 to 255 for
		/// subtraction.
		/// </summary>
		public static int? operator -(ElementValue lhs, byte? rhs)
		{
			var leftValue = lhs.ToInternal<byte?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static int? operator *(ElementValue lhs, byte? rhs)
		{
			var leftValue = lhs.ToInternal<byte?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		/// <summary>
		/// A zero byte divisor with both values present throws DivideByZeroException. Otherwise the
		/// division truncates.
		/// </summary>
		public static int? operator /(ElementValue lhs, byte? rhs)
		{
			var leftValue = lhs.ToInternal<byte?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#region Nullable<byte>s Right

		/// <summary>
		/// rhs is converted first, then null is returned if either side is missing.
		/// </summary>
		public static int? operator -(byte? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<byte?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static int? operator *(byte? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<byte?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		public static int? operator /(byte? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<byte?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#endregion

		#region Nullable<char> Overloads

		#region ElementValue Left

		/// <summary>
		/// Subtracts UTF-16 code units as int when both sides are present. For example, 'z' - 'a'
		/// gives 25.
		/// </summary>
		public static int? operator -(ElementValue lhs, char? rhs)
		{
			var leftValue = lhs.ToInternal<char?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		public static int? operator *(ElementValue lhs, char? rhs)
		{
			var leftValue = lhs.ToInternal<char?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		/// <summary>
		/// Code unit division in int. A present zero divisor throws DivideByZeroException.
		/// </summary>
		public static int? operator /(ElementValue lhs, char? rhs)
		{
			var leftValue = lhs.ToInternal<char?>();
			var rightValue = rhs;
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#region Nullable<char>s Right

		/// <summary>
		/// Adds code units and returns int?, not a char. If lhs is 'a' and
		/// ToInternal&lt;char?&gt;() yields 'b', the result is 97 + 98 = 195.
		/// </summary>
		public static int? operator +(char? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<char?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value + rightValue.Value;
		}

		/// <summary>
		/// The char? on the left is the minuend, so 'a' minus a converted 'z' gives -25.
		/// </summary>
		public static int? operator -(char? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<char?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value - rightValue.Value;
		}

		/// <summary>
		/// Same overflow range as the ushort? product, since a char code unit can reach 65535.
		/// </summary>
		public static int? operator *(char? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<char?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value * rightValue.Value;
		}

		/// <summary>
		/// When both values are present, the char? lhs is divided by the converted code unit. A
		/// null on either side returns null before any division.
		/// </summary>
		public static int? operator /(char? lhs, ElementValue rhs)
		{
			var leftValue = lhs;
			var rightValue = rhs.ToInternal<char?>();
			if (!leftValue.HasValue || !rightValue.HasValue) return null;
			return leftValue.Value / rightValue.Value;
		}

		#endregion

		#endregion
	}
}
