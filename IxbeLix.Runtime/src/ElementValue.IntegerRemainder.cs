/*
 * Lets an ElementValue take part in integer remainder and ordering comparisons against a built-in
 * integer or char operand, on either side of the operator. Each overload calls ToInternal with the
 * operand's own type (nullable when the operand is nullable) and then applies the language's
 * built-in operator to the two values, so overflow, promotion and null handling come from C#
 * itself. Overloads come in groups of four: nullable and plain operand, each with the ElementValue
 * on the left and on the right.
 */
using System.Runtime.CompilerServices;

namespace IxbeLix.Runtime
{
	public sealed partial class ElementValue
	{
		/// <summary>
		/// The nullable forms use lifted operators: if either side is null the remainder is null,
		/// and division by zero throws only when both sides hold values.
		/// </summary>
		public static ulong? operator %(ElementValue lhs, ulong? rhs) => lhs.ToInternal<ulong?>() % rhs;
		public static ulong? operator %(ulong? lhs, ElementValue rhs) => lhs % rhs.ToInternal<ulong?>();
		/// <summary>
		/// With a plain divisor of zero the built-in remainder throws DivideByZeroException, and
		/// nothing here catches it.
		/// </summary>
		public static ulong operator %(ElementValue lhs, ulong rhs) => lhs.ToInternal<ulong>() % rhs;
		public static ulong operator %(ulong lhs, ElementValue rhs) => lhs % rhs.ToInternal<ulong>();

		/// <summary>
		/// A lifted comparison returns false when either side is null, so a false result from this
		/// overload does not imply that the reverse comparison is true.
		/// </summary>
		public static bool operator >(ElementValue lhs, ulong? rhs) => lhs.ToInternal<ulong?>() > rhs;
		public static bool operator >(ulong? lhs, ElementValue rhs) => lhs > rhs.ToInternal<ulong?>();
		public static bool operator >(ElementValue lhs, ulong rhs) => lhs.ToInternal<ulong>() > rhs;
		public static bool operator >(ulong lhs, ElementValue rhs) => lhs > rhs.ToInternal<ulong>();

		public static uint? operator %(ElementValue lhs, uint? rhs) => lhs.ToInternal<uint?>() % rhs;
		public static uint? operator %(uint? lhs, ElementValue rhs) => lhs % rhs.ToInternal<uint?>();
		public static uint operator %(ElementValue lhs, uint rhs) => lhs.ToInternal<uint>() % rhs;
		public static uint operator %(uint lhs, ElementValue rhs) => lhs % rhs.ToInternal<uint>();

		public static bool operator >(ElementValue lhs, uint? rhs) => lhs.ToInternal<uint?>() > rhs;
		public static bool operator >(uint? lhs, ElementValue rhs) => lhs > rhs.ToInternal<uint?>();
		public static bool operator >(ElementValue lhs, uint rhs) => lhs.ToInternal<uint>() > rhs;
		public static bool operator >(uint lhs, ElementValue rhs) => lhs > rhs.ToInternal<uint>();

		/// <summary>
		/// The ushort, byte, char and short overloads return int because C# promotes those operands
		/// to int before taking the remainder.
		/// </summary>
		public static int? operator %(ElementValue lhs, ushort? rhs) => lhs.ToInternal<ushort?>() % rhs;
		public static int? operator %(ushort? lhs, ElementValue rhs) => lhs % rhs.ToInternal<ushort?>();
		/// <summary>
		/// Example: with the ElementValue converting to 250 and a divisor of 7, the result is the
		/// int 5, since 245 is 35 times 7.
		/// </summary>
		public static int operator %(ElementValue lhs, ushort rhs) => lhs.ToInternal<ushort>() % rhs;
		public static int operator %(ushort lhs, ElementValue rhs) => lhs % rhs.ToInternal<ushort>();

		public static bool operator >(ElementValue lhs, ushort? rhs) => lhs.ToInternal<ushort?>() > rhs;
		public static bool operator >(ushort? lhs, ElementValue rhs) => lhs > rhs.ToInternal<ushort?>();
		public static bool operator >(ElementValue lhs, ushort rhs) => lhs.ToInternal<ushort>() > rhs;
		public static bool operator >(ushort lhs, ElementValue rhs) => lhs > rhs.ToInternal<ushort>();

		public static int? operator %(ElementValue lhs, byte? rhs) => lhs.ToInternal<byte?>() % rhs;
		public static int? operator %(byte? lhs, ElementValue rhs) => lhs % rhs.ToInternal<byte?>();
		public static int operator %(ElementValue lhs, byte rhs) => lhs.ToInternal<byte>() % rhs;
		public static int operator %(byte lhs, ElementValue rhs) => lhs % rhs.ToInternal<byte>();

		public static bool operator >(ElementValue lhs, byte? rhs) => lhs.ToInternal<byte?>() > rhs;
		public static bool operator >(byte? lhs, ElementValue rhs) => lhs > rhs.ToInternal<byte?>();
		public static bool operator >(ElementValue lhs, byte rhs) => lhs.ToInternal<byte>() > rhs;
		public static bool operator >(byte lhs, ElementValue rhs) => lhs > rhs.ToInternal<byte>();

		/// <summary>
		/// A char operand takes part as its UTF-16 code unit, so 'a' % 10 yields 7, because 'a' is
		/// 97.
		/// </summary>
		public static int? operator %(ElementValue lhs, char? rhs) => lhs.ToInternal<char?>() % rhs;
		public static int? operator %(char? lhs, ElementValue rhs) => lhs % rhs.ToInternal<char?>();
		public static int operator %(ElementValue lhs, char rhs) => lhs.ToInternal<char>() % rhs;
		public static int operator %(char lhs, ElementValue rhs) => lhs % rhs.ToInternal<char>();

		/// <summary>
		/// Char comparisons order by code unit, so 'Z' (90) is not greater than 'a' (97).
		/// </summary>
		public static bool operator >(ElementValue lhs, char? rhs) => lhs.ToInternal<char?>() > rhs;
		public static bool operator >(char? lhs, ElementValue rhs) => lhs > rhs.ToInternal<char?>();
		public static bool operator >(ElementValue lhs, char rhs) => lhs.ToInternal<char>() > rhs;
		public static bool operator >(char lhs, ElementValue rhs) => lhs > rhs.ToInternal<char>();

		/// <summary>
		/// For signed types the remainder takes the sign of the dividend: an ElementValue
		/// converting to -7, taken mod 3, gives -1, not 2.
		/// </summary>
		public static long? operator %(ElementValue lhs, long? rhs) => lhs.ToInternal<long?>() % rhs;
		public static long? operator %(long? lhs, ElementValue rhs) => lhs % rhs.ToInternal<long?>();
		/// <summary>
		/// long.MinValue % -1 throws OverflowException under C#'s rules for remainder, and the same
		/// holds for int.MinValue in the int overloads.
		/// </summary>
		public static long operator %(ElementValue lhs, long rhs) => lhs.ToInternal<long>() % rhs;
		public static long operator %(long lhs, ElementValue rhs) => lhs % rhs.ToInternal<long>();

		public static bool operator >(ElementValue lhs, long? rhs) => lhs.ToInternal<long?>() > rhs;
		public static bool operator >(long? lhs, ElementValue rhs) => lhs > rhs.ToInternal<long?>();
		public static bool operator >(ElementValue lhs, long rhs) => lhs.ToInternal<long>() > rhs;
		public static bool operator >(long lhs, ElementValue rhs) => lhs > rhs.ToInternal<long>();

		/// <summary>
		/// In this file, &lt; is declared only for long, long?, int, int? and short, while &gt; is
		/// declared for every operand type here.
		/// </summary>
		public static bool operator <(ElementValue lhs, long? rhs) => lhs.ToInternal<long?>() < rhs;
		public static bool operator <(long? lhs, ElementValue rhs) => lhs < rhs.ToInternal<long?>();
		public static bool operator <(ElementValue lhs, long rhs) => lhs.ToInternal<long>() < rhs;
		public static bool operator <(long lhs, ElementValue rhs) => lhs < rhs.ToInternal<long>();
		/// <summary>
		/// A literal such as 5 binds to the plain int overload rather than to the long or nullable
		/// ones, because the identity conversion is the better conversion.
		/// </summary>
		public static int? operator %(ElementValue lhs, int? rhs) => lhs.ToInternal<int?>() % rhs;
		public static int? operator %(int? lhs, ElementValue rhs) => lhs % rhs.ToInternal<int?>();
		public static int operator %(ElementValue lhs, int rhs) => lhs.ToInternal<int>() % rhs;
		public static int operator %(int lhs, ElementValue rhs) => lhs % rhs.ToInternal<int>();

		public static bool operator >(ElementValue lhs, int? rhs) => lhs.ToInternal<int?>() > rhs;
		public static bool operator >(int? lhs, ElementValue rhs) => lhs > rhs.ToInternal<int?>();
		public static bool operator >(ElementValue lhs, int rhs) => lhs.ToInternal<int>() > rhs;
		public static bool operator >(int lhs, ElementValue rhs) => lhs > rhs.ToInternal<int>();

		public static bool operator <(ElementValue lhs, int? rhs) => lhs.ToInternal<int?>() < rhs;
		public static bool operator <(int? lhs, ElementValue rhs) => lhs < rhs.ToInternal<int?>();
		public static bool operator <(ElementValue lhs, int rhs) => lhs.ToInternal<int>() < rhs;
		public static bool operator <(int lhs, ElementValue rhs) => lhs < rhs.ToInternal<int>();
		/// <summary>
		/// Both short operands are widened to int first, so the remainder can't overflow short, and
		/// the result needs a cast to be stored back in a short.
		/// </summary>
		public static int? operator %(ElementValue lhs, short? rhs) => lhs.ToInternal<short?>() % rhs;
		public static int? operator %(short? lhs, ElementValue rhs) => lhs % rhs.ToInternal<short?>();
		public static int operator %(ElementValue lhs, short rhs) => lhs.ToInternal<short>() % rhs;
		public static int operator %(short lhs, ElementValue rhs) => lhs % rhs.ToInternal<short>();

		public static bool operator >(ElementValue lhs, short? rhs) => lhs.ToInternal<short?>() > rhs;
		public static bool operator >(short? lhs, ElementValue rhs) => lhs > rhs.ToInternal<short?>();
		public static bool operator >(ElementValue lhs, short rhs) => lhs.ToInternal<short>() > rhs;
		public static bool operator >(short lhs, ElementValue rhs) => lhs > rhs.ToInternal<short>();

		/// <summary>
		/// No short? overload of &lt; appears here, so a comparison with a short? operand can't
		/// bind to an overload in this file.
		/// </summary>
		public static bool operator <(ElementValue lhs, short rhs) => lhs.ToInternal<short>() < rhs;
		public static bool operator <(short lhs, ElementValue rhs) => lhs < rhs.ToInternal<short>();
	}
}
