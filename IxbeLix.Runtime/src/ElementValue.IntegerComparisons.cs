/*
 * Lets an ElementValue be compared, shifted and bit-masked directly against C# integer and char
 * operands. Relational and & operators come in both operand orders, while the shifts take the
 * ElementValue only on the left. Every operator first converts the ElementValue side with
 * ToInternal<T>(), where T is the type of the other operand, and then applies the built-in C#
 * operator to the two plain values. Nullable overloads widen short, ushort, byte and char to int?
 * before comparing, and they yield false whenever either side is null, so a missing value never
 * satisfies an ordering test. The shift and & operators return plain numbers, not an ElementValue.
 */
namespace IxbeLix.Runtime
{
    public sealed partial class ElementValue
    {
        /// <summary>
        /// Reads lhs as short? and stores both sides in int?, the type C# uses to compare short
        /// values. Null survives that widening, so a null on either side still gives false. For
        /// example, element 3 against rhs 7 evaluates 3 &lt; 7 and returns true, while rhs null
        /// returns false.
        /// </summary>
        public static bool operator <(ElementValue lhs, short? rhs)
        {
            int? lhsInternal = lhs.ToInternal<short?>();
            int? rhsInternal = rhs;

            // A lifted < is already false when either operand is null, and the explicit null tests
            // also require both values. So the expression is true only for two present values with
            // lhs strictly smaller.
            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Mirror of the operator above with the ElementValue on the right. The conversion still
        /// targets short?, so both sides share one type before they are widened.
        /// </summary>
        public static bool operator <(short? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<short?>();

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Compares as ulong throughout with no widening, because C# has no larger built-in integer
        /// to promote ulong to. The comparison is unsigned: for example, 5 &lt; ulong.MaxValue is
        /// true.
        /// </summary>
        public static bool operator <(ElementValue lhs, ulong rhs)
        { return lhs.ToInternal<ulong>() < rhs; }
        public static bool operator <(ulong lhs, ElementValue rhs)
        { return lhs < rhs.ToInternal<ulong>(); }
        /// <summary>
        /// Nullable ulong stays ulong? instead of widening. A null coming either from rhs or from
        /// the conversion makes the result false.
        /// </summary>
        public static bool operator <(ElementValue lhs, ulong? rhs)
        {
            ulong? lhsInternal = lhs.ToInternal<ulong?>();
            ulong? rhsInternal = rhs;

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Same rule with the operands swapped. The element is converted to ulong?, and the result
        /// is true only when both values are present and lhs is strictly smaller.
        /// </summary>
        public static bool operator <(ulong? lhs, ElementValue rhs)
        {
            ulong? lhsInternal = lhs;
            ulong? rhsInternal = rhs.ToInternal<ulong?>();

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// uint operands compare as uint, so the element is read as uint and the test is unsigned.
        /// For example, an element of 0 against 4000000000u gives true.
        /// </summary>
        public static bool operator <(ElementValue lhs, uint rhs)
        { return lhs.ToInternal<uint>() < rhs; }
        public static bool operator <(uint lhs, ElementValue rhs)
        { return lhs < rhs.ToInternal<uint>(); }
        /// <summary>
        /// uint? keeps its own type rather than widening to int?, which would not hold the upper
        /// half of the uint range. A null on either side gives false.
        /// </summary>
        public static bool operator <(ElementValue lhs, uint? rhs)
        {
            uint? lhsInternal = lhs.ToInternal<uint?>();
            uint? rhsInternal = rhs;

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <(uint? lhs, ElementValue rhs)
        {
            uint? lhsInternal = lhs;
            uint? rhsInternal = rhs.ToInternal<uint?>();

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// C# promotes both ushort values to int before comparing, so each side lies in 0 to 65535
        /// and the comparison is an ordinary int comparison.
        /// </summary>
        public static bool operator <(ElementValue lhs, ushort rhs)
        { return lhs.ToInternal<ushort>() < rhs; }
        public static bool operator <(ushort lhs, ElementValue rhs)
        { return lhs < rhs.ToInternal<ushort>(); }
        /// <summary>
        /// The converted ushort? values sit in int? so both sides compare as int?. For example,
        /// element 65535 against rhs 1 gives false, and against null it also gives false.
        /// </summary>
        public static bool operator <(ElementValue lhs, ushort? rhs)
        {

            int? lhsInternal = lhs.ToInternal<ushort?>();
            int? rhsInternal = rhs;

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <(ushort? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<ushort?>();

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Both bytes promote to int, so each value lies in 0 to 255. For example, element 200 &lt;
        /// 201 is true.
        /// </summary>
        public static bool operator <(ElementValue lhs, byte rhs)
        { return lhs.ToInternal<byte>() < rhs; }
        public static bool operator <(byte lhs, ElementValue rhs)
        { return lhs < rhs.ToInternal<byte>(); }
        /// <summary>
        /// byte? values widen to int? with null preserved. The result is false if the operand is
        /// null or the conversion yields null.
        /// </summary>
        public static bool operator <(ElementValue lhs, byte? rhs)
        {

            int? lhsInternal = lhs.ToInternal<byte?>();
            int? rhsInternal = rhs;

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <(byte? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<byte?>();

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// char operands compare by UTF-16 code unit. For example, 'Z' (90) &lt; 'a' (97) is true,
        /// so this is code-unit order, not case-insensitive alphabetical order.
        /// </summary>
        public static bool operator <(ElementValue lhs, char rhs)
        { return lhs.ToInternal<char>() < rhs; }
        public static bool operator <(char lhs, ElementValue rhs)
        { return lhs < rhs.ToInternal<char>(); }
        /// <summary>
        /// Both char? values are stored as int? code units, so 'A' becomes 65. A null on either
        /// side gives false.
        /// </summary>
        public static bool operator <(ElementValue lhs, char? rhs)
        {
            int? lhsInternal = lhs.ToInternal<char?>();
            int? rhsInternal = rhs;

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <(char? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<char?>();

            return lhsInternal < rhsInternal && lhsInternal != null && rhsInternal != null;
        }

        /// <summary>
        /// Reads the element as long. Equal values satisfy &gt;=, so an element of 5 gives 5 &gt;=
        /// 5, which is true.
        /// </summary>
        public static bool operator >=(ElementValue lhs, long rhs)
        { return lhs.ToInternal<long>() >= rhs; }
        public static bool operator >=(long lhs, ElementValue rhs)
        { return lhs >= rhs.ToInternal<long>(); }
        /// <summary>
        /// Unlike the non-nullable form, a null on either side gives false, so neither x &gt;= null
        /// nor null &gt;= x is ever true. As a result, x &gt;= y and !(x &lt; y) give different
        /// answers whenever a null is involved.
        /// </summary>
        public static bool operator >=(ElementValue lhs, long? rhs)
        {
            long? lhsInternal = lhs.ToInternal<long?>();
            long? rhsInternal = rhs;

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator >=(long? lhs, ElementValue rhs)
        {
            long? lhsInternal = lhs;
            long? rhsInternal = rhs.ToInternal<long?>();

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Plain int comparison after reading the element as int. For example, an element of -1
        /// against rhs 0 gives false.
        /// </summary>
        public static bool operator >=(ElementValue lhs, int rhs)
        { return lhs.ToInternal<int>() >= rhs; }
        public static bool operator >=(int lhs, ElementValue rhs)
        { return lhs >= rhs.ToInternal<int>(); }
        /// <summary>
        /// int? comparison in which both sides must be present. A null result from
        /// ToInternal&lt;int?&gt;() makes the operator return false.
        /// </summary>
        public static bool operator >=(ElementValue lhs, int? rhs)
        {
            int? lhsInternal = lhs.ToInternal<int?>();
            int? rhsInternal = rhs;

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator >=(int? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<int?>();

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// short operands are promoted to int by C#, so the element read as short compares as an
        /// int value.
        /// </summary>
        public static bool operator >=(ElementValue lhs, short rhs)
        { return lhs.ToInternal<short>() >= rhs; }
        public static bool operator >=(short lhs, ElementValue rhs)
        { return lhs >= rhs.ToInternal<short>(); }
        /// <summary>
        /// Same widening to int? as the short? &lt; overloads, with false on any null.
        /// </summary>
        public static bool operator >=(ElementValue lhs, short? rhs)
        {
            int? lhsInternal = lhs.ToInternal<short?>();
            int? rhsInternal = rhs;

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator >=(short? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<short?>();

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Unsigned comparison, so the element read as ulong is never below zero. For example, 0
        /// &gt;= 0UL is true.
        /// </summary>
        public static bool operator >=(ElementValue lhs, ulong rhs)
        { return lhs.ToInternal<ulong>() >= rhs; }
        public static bool operator >=(ulong lhs, ElementValue rhs)
        { return lhs >= rhs.ToInternal<ulong>(); }
        /// <summary>
        /// ulong? stays ulong? and requires both values to be present.
        /// </summary>
        public static bool operator >=(ElementValue lhs, ulong? rhs)
        {
            ulong? lhsInternal = lhs.ToInternal<ulong?>();
            ulong? rhsInternal = rhs;

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator >=(ulong? lhs, ElementValue rhs)
        {
            ulong? lhsInternal = lhs;
            ulong? rhsInternal = rhs.ToInternal<ulong?>();

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }

        /// <summary>
        /// Unsigned uint comparison with no promotion. For example, 4000000000u &gt;= 1u is true.
        /// </summary>
        public static bool operator >=(ElementValue lhs, uint rhs)
        { return lhs.ToInternal<uint>() >= rhs; }
        public static bool operator >=(uint lhs, ElementValue rhs)
        { return lhs >= rhs.ToInternal<uint>(); }
        /// <summary>
        /// uint? is kept as uint? so large unsigned values compare correctly. A null gives false.
        /// </summary>
        public static bool operator >=(ElementValue lhs, uint? rhs)
        {
            uint? lhsInternal = lhs.ToInternal<uint?>();
            uint? rhsInternal = rhs;

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }

        public static bool operator >=(uint? lhs, ElementValue rhs)
        {
            uint? lhsInternal = lhs;
            uint? rhsInternal = rhs.ToInternal<uint?>();

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Both ushort values promote to int before the &gt;= is applied.
        /// </summary>
        public static bool operator >=(ElementValue lhs, ushort rhs)
        { return lhs.ToInternal<ushort>() >= rhs; }
        public static bool operator >=(ushort lhs, ElementValue rhs)
        { return lhs >= rhs.ToInternal<ushort>(); }
        /// <summary>
        /// ushort? widens to int?. For example, element 10 against rhs 10 gives true, and against
        /// null it gives false.
        /// </summary>
        public static bool operator >=(ElementValue lhs, ushort? rhs)
        {

            int? lhsInternal = lhs.ToInternal<ushort?>();
            int? rhsInternal = rhs;

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator >=(ushort? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<ushort?>();

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Byte values promote to int, and each lies in 0 to 255.
        /// </summary>
        public static bool operator >=(ElementValue lhs, byte rhs)
        { return lhs.ToInternal<byte>() >= rhs; }
        public static bool operator >=(byte lhs, ElementValue rhs)
        { return lhs >= rhs.ToInternal<byte>(); }
        /// <summary>
        /// byte? widens to int?, and the result is true only when both values are present.
        /// </summary>
        public static bool operator >=(ElementValue lhs, byte? rhs)
        {

            int? lhsInternal = lhs.ToInternal<byte?>();
            int? rhsInternal = rhs;

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator >=(byte? lhs, ElementValue rhs)
        {

            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<byte?>();

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// char &gt;= compares UTF-16 code units. For example, 'b' (98) &gt;= 'a' (97) is true.
        /// </summary>
        public static bool operator >=(ElementValue lhs, char rhs)
        { return lhs.ToInternal<char>() >= rhs; }
        public static bool operator >=(char lhs, ElementValue rhs)
        { return lhs >= rhs.ToInternal<char>(); }
        /// <summary>
        /// char? is stored as int? code units with null preserved. A null on either side gives
        /// false.
        /// </summary>
        public static bool operator >=(ElementValue lhs, char? rhs)
        {

            int? lhsInternal = lhs.ToInternal<char?>();
            int? rhsInternal = rhs;

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator >=(char? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<char?>();

            return lhsInternal >= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// With equal values both &lt;= and &gt;= hold. For example, an element of 7 makes 7 &lt;=
        /// 7 and 7 &gt;= 7 both true.
        /// </summary>
        public static bool operator <=(ElementValue lhs, long rhs)
        { return lhs.ToInternal<long>() <= rhs; }
        public static bool operator <=(long lhs, ElementValue rhs)
        { return lhs <= rhs.ToInternal<long>(); }
        /// <summary>
        /// Nullable long &lt;= returns false on any null. So x &lt;= y and x &gt;= y can both be
        /// false for the same pair.
        /// </summary>
        public static bool operator <=(ElementValue lhs, long? rhs)
        {

            long? lhsInternal = lhs.ToInternal<long?>();
            long? rhsInternal = rhs;

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <=(long? lhs, ElementValue rhs)
        {

            long? lhsInternal = lhs;
            long? rhsInternal = rhs.ToInternal<long?>();

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Reads the element as int and applies the built-in &lt;=.
        /// </summary>
        public static bool operator <=(ElementValue lhs, int rhs)
        { return lhs.ToInternal<int>() <= rhs; }
        public static bool operator <=(int lhs, ElementValue rhs)
        { return lhs <= rhs.ToInternal<int>(); }
        /// <summary>
        /// int? comparison in which both values must be present for a true result.
        /// </summary>
        public static bool operator <=(ElementValue lhs, int? rhs)
        {

            int? lhsInternal = lhs.ToInternal<int?>();
            int? rhsInternal = rhs;

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <=(int? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<int?>();

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Both short values are promoted to int by C# before comparing.
        /// </summary>
        public static bool operator <=(ElementValue lhs, short rhs)
        { return lhs.ToInternal<short>() <= rhs; }
        public static bool operator <=(short lhs, ElementValue rhs)
        { return lhs <= rhs.ToInternal<short>(); }
        /// <summary>
        /// short? values widen to int?, and null makes the result false.
        /// </summary>
        public static bool operator <=(ElementValue lhs, short? rhs)
        {

            int? lhsInternal = lhs.ToInternal<short?>();
            int? rhsInternal = rhs;

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <=(short? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<short?>();

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Unsigned ulong comparison with no widening.
        /// </summary>
        public static bool operator <=(ElementValue lhs, ulong rhs)
        { return lhs.ToInternal<ulong>() <= rhs; }
        public static bool operator <=(ulong lhs, ElementValue rhs)
        { return lhs <= rhs.ToInternal<ulong>(); }
        /// <summary>
        /// ulong? stays ulong?, and null from either side gives false.
        /// </summary>
        public static bool operator <=(ElementValue lhs, ulong? rhs)
        {

            ulong? lhsInternal = lhs.ToInternal<ulong?>();
            ulong? rhsInternal = rhs;

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <=(ulong? lhs, ElementValue rhs)
        {

            ulong? lhsInternal = lhs;
            ulong? rhsInternal = rhs.ToInternal<ulong?>();

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Unsigned uint comparison. For example, 1u &lt;= 4000000000u is true.
        /// </summary>
        public static bool operator <=(ElementValue lhs, uint rhs)
        { return lhs.ToInternal<uint>() <= rhs; }
        public static bool operator <=(uint lhs, ElementValue rhs)
        { return lhs <= rhs.ToInternal<uint>(); }
        /// <summary>
        /// uint? keeps its own type, and the result is true only when both values are present.
        /// </summary>
        public static bool operator <=(ElementValue lhs, uint? rhs)
        {

            uint? lhsInternal = lhs.ToInternal<uint?>();
            uint? rhsInternal = rhs;

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <=(uint? lhs, ElementValue rhs)
        {

            uint? lhsInternal = lhs;
            uint? rhsInternal = rhs.ToInternal<uint?>();

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Both ushort values promote to int before comparing.
        /// </summary>
        public static bool operator <=(ElementValue lhs, ushort rhs)
        { return lhs.ToInternal<ushort>() <= rhs; }
        public static bool operator <=(ushort lhs, ElementValue rhs)
        { return lhs <= rhs.ToInternal<ushort>(); }
        /// <summary>
        /// ushort? widens to int?, and any null gives false.
        /// </summary>
        public static bool operator <=(ElementValue lhs, ushort? rhs)
        {

            int? lhsInternal = lhs.ToInternal<ushort?>();
            int? rhsInternal = rhs;

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <=(ushort? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<ushort?>();

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Byte values promote to int, in the range 0 to 255.
        /// </summary>
        public static bool operator <=(ElementValue lhs, byte rhs)
        { return lhs.ToInternal<byte>() <= rhs; }
        public static bool operator <=(byte lhs, ElementValue rhs)
        { return lhs <= rhs.ToInternal<byte>(); }
        /// <summary>
        /// byte? widens to int?, and null on either side gives false.
        /// </summary>
        public static bool operator <=(ElementValue lhs, byte? rhs)
        {

            int? lhsInternal = lhs.ToInternal<byte?>();
            int? rhsInternal = rhs;

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <=(byte? lhs, ElementValue rhs)
        {
            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<byte?>();

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Compares UTF-16 code units. For example, 'a' (97) &lt;= 'a' (97) is true.
        /// </summary>
        public static bool operator <=(ElementValue lhs, char rhs)
        { return lhs.ToInternal<char>() <= rhs; }
        public static bool operator <=(char lhs, ElementValue rhs)
        { return lhs <= rhs.ToInternal<char>(); }
        /// <summary>
        /// char? is stored as int? code units, and any null gives false.
        /// </summary>
        public static bool operator <=(ElementValue lhs, char? rhs)
        {

            int? lhsInternal = lhs.ToInternal<char?>();
            int? rhsInternal = rhs;

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        public static bool operator <=(char? lhs, ElementValue rhs)
        {

            int? lhsInternal = lhs;
            int? rhsInternal = rhs.ToInternal<char?>();

            return lhsInternal <= rhsInternal && lhsInternal != null && rhsInternal != null;
        }
        /// <summary>
        /// Reads the element as int and returns an int, not an ElementValue. C# uses only the low
        /// five bits of the shift count, so a shift of 33 acts as a shift of 1: 1 &lt;&lt; 33 gives
        /// 2.
        /// </summary>
        public static int operator <<(ElementValue lhs, int rhs)
        { return lhs.ToInternal<int>() << rhs; }
        /// <summary>
        /// Right shift on int is arithmetic, so the sign bit is copied in. For example, -8 &gt;&gt;
        /// 1 gives -4, while 8 &gt;&gt; 1 gives 4.
        /// </summary>
        public static int operator >>(ElementValue lhs, int rhs)
        { return lhs.ToInternal<int>() >> rhs; }
        /// <summary>
        /// Bitwise AND after reading the element as long. For example, 12 &amp; 10 gives 8 (1100
        /// &amp; 1010 = 1000).
        /// </summary>
        public static long operator &(ElementValue lhs, long rhs)
        { return lhs.ToInternal<long>() & rhs; }
        public static long operator &(long lhs, ElementValue rhs)
        { return lhs & rhs.ToInternal<long>(); }
        /// <summary>
        /// Nullable AND returns a long? rather than a bool, so null is a possible result.
        /// </summary>
        public static long? operator &(ElementValue lhs, long? rhs)
        {
            long? lhsInternal = lhs.ToInternal<long?>();
            long? rhsInternal = rhs;
            // Yields null when either value is missing. Otherwise it yields the bitwise AND, so
            // element 6 with rhs 3 gives 2.
            return lhsInternal == null || rhsInternal == null ? null : lhsInternal & rhsInternal;
        }
    }
}
