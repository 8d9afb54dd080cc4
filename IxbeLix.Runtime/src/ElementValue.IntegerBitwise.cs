/*
 * Bitwise AND, OR and XOR operators let an ElementValue appear on either side of an expression
 * with an integral primitive or its nullable form. In every overload the ElementValue is converted
 * with ToInternal to the other operand's type, and then the ordinary C# operator is applied.
 * Operands of short, ushort, byte or char are promoted to int by the language, so those overloads
 * return int rather than the narrow type. The nullable overloads return null when either side has
 * no value, and otherwise apply the operator to the two values. The operators keep no state of
 * their own, and their results depend only on the two operands.
 */
using System.Collections.Generic;

namespace IxbeLix.Runtime
{
    public sealed partial class ElementValue
    {
        #region Bitwise Operator Overloads

        /// <summary>
        /// Converts the right operand to long? before testing either side, so ToInternal runs even
        /// when lhs is null. Two present values give a 64-bit AND, e.g. 0xFF0 &amp; 0x0FF = 0x0F0.
        /// </summary>
        public static long? operator &(long? lhs, ElementValue rhs)
        {
            var val = rhs.ToInternal<long?>();
            if (!lhs.HasValue || !val.HasValue)
                return null;
            return lhs.Value & val.Value;
        }

        /// <summary>
        /// The ElementValue is read as int and the result stays int, so there is no widening and no
        /// null path.
        /// </summary>
        public static int operator &(ElementValue lhs, int rhs)
        {
            return lhs.ToInternal<int>() & rhs;
        }

        public static int operator &(int lhs, ElementValue rhs)
        {
            return lhs & rhs.ToInternal<int>();
        }

        /// <summary>
        /// Returns null when either the converted ElementValue or rhs has no value, in the same way
        /// a lifted int? operator does.
        /// </summary>
        public static int? operator &(ElementValue lhs, int? rhs)
        {
            var val = lhs.ToInternal<int?>();
            if (!val.HasValue || !rhs.HasValue)
                return null;
            return val.Value & rhs.Value;
        }

        public static int? operator &(int? lhs, ElementValue rhs)
        {
            var val = rhs.ToInternal<int?>();
            if (!val.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value & val.Value;
        }

        /// <summary>
        /// Both shorts are promoted to int with sign extension before the AND, e.g. -1 &amp;
        /// (short)0x00F0 becomes 0xFFFFFFFF &amp; 0x000000F0 = 240.
        /// </summary>
        public static int operator &(ElementValue lhs, short rhs)
        {
            return lhs.ToInternal<short>() & rhs;
        }

        public static int operator &(short lhs, ElementValue rhs)
        {
            return lhs & rhs.ToInternal<short>();
        }

        /// <summary>
        /// Widens both short? operands into int? and ANDs them, and gives null if either is absent,
        /// as the lifted short? operator would.
        /// </summary>
        public static int? operator &(ElementValue lhs, short? rhs)
        {
            var val = lhs.ToInternal<short?>();
            var val2 = rhs;
            // The rhs value is copied into val1 here, before val2 is reused as scratch below.
            int? val1 = !val2.HasValue ? new int?() : new int?(val2.GetValueOrDefault());
            int? nullable;
            // If the ElementValue converted to a null short?, val2 is reset to null and then
            // tested, so nullable always ends up null on this branch.
            if (!val.HasValue)
            {
                val2 = new short?();
                nullable = val2.HasValue ? new int?(val2.GetValueOrDefault()) : new int?();
            }
            else
                nullable = new int?(val.GetValueOrDefault());
            int? nullable1 = nullable;
            // For example, a converted value of 5 with rhs null leaves val1 null, and the result
            // is null.
            if (!val1.HasValue || !nullable1.HasValue)
                return null;
            // With lhs -256 (0xFF00 as short) and rhs 0x0FF0, sign extension gives 0xFFFFFF00 &
            // 0x00000FF0 = 0xF00 = 3840.
            return val1.Value & nullable1.Value;
        }

        /// <summary>
        /// Mirror of the ElementValue-first short? overload, but here the left operand is widened
        /// first and the ElementValue is converted second.
        /// </summary>
        public static int? operator &(short? lhs, ElementValue rhs)
        {
            var val1 = lhs;
            var val2 = rhs.ToInternal<short?>();
            int? nullable1 = !val1.HasValue ? new int?() : new int?(val1.GetValueOrDefault());
            int? nullable2;
            if (!val2.HasValue)
            {
                // Overwriting val1 does no harm, because its value was already copied into
                // nullable1 above, so the left operand is not lost.
                val1 = new short?();
                nullable2 = val1.HasValue ? new int?(val1.GetValueOrDefault()) : new int?();
            }
            else
                nullable2 = new int?(val2.GetValueOrDefault());
            int? val3 = nullable2;
            if (!nullable1.HasValue || !val3.HasValue)
                return null;
            // Sign extension applies here too: short? -1 & a converted 0x7F gives 127.
            return nullable1.Value & val3.Value;
        }

        /// <summary>
        /// C# has a ulong &amp; ulong operator, so the ElementValue is converted straight to ulong
        /// and the result keeps all 64 unsigned bits.
        /// </summary>
        public static ulong operator &(ElementValue lhs, ulong rhs)
        {
            return lhs.ToInternal<ulong>() & rhs;
        }

        public static ulong operator &(ulong lhs, ElementValue rhs)
        {
            return lhs & rhs.ToInternal<ulong>();
        }

        public static ulong? operator &(ElementValue lhs, ulong? rhs)
        {
            // Null from the conversion or a null rhs yields null, and otherwise the result is the
            // unsigned 64-bit AND.
            var qv = lhs.ToInternal<ulong?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value & rhs.Value;
        }

        public static ulong? operator &(ulong? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<ulong?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value & qv.Value;
        }

        /// <summary>
        /// uint operands stay uint, so a value such as 0xFFFFFFFF &amp; 0x80000000 is 2147483648
        /// and not negative.
        /// </summary>
        public static uint operator &(ElementValue lhs, uint rhs)
        {
            return lhs.ToInternal<uint>() & rhs;
        }

        public static uint operator &(uint lhs, ElementValue rhs)
        {
            return lhs & rhs.ToInternal<uint>();
        }

        public static uint? operator &(ElementValue lhs, uint? rhs)
        {
            var qv = lhs.ToInternal<uint?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value & rhs.Value;
        }

        public static uint? operator &(uint? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<uint?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value & qv.Value;
        }

        /// <summary>
        /// ushort values are zero-extended to int, so 0xFFFF &amp; 0x0F0F gives 3855 and never a
        /// negative number.
        /// </summary>
        public static int operator &(ElementValue lhs, ushort rhs)
        {
            return lhs.ToInternal<ushort>() & rhs;
        }

        public static int operator &(ushort lhs, ElementValue rhs)
        {
            return lhs & rhs.ToInternal<ushort>();
        }

        public static int? operator &(ElementValue lhs, ushort? rhs)
        {
            var qv = lhs.ToInternal<ushort?>();
            // The conditional's type is int?, so a present ushort widens to int and an absent one
            // becomes a null int?.
            int? intVal = qv.HasValue ? qv.Value : new int?();
            int? val = rhs.HasValue ? rhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value & val.Value;
        }

        public static int? operator &(ushort? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<ushort?>();
            int? val = qv.HasValue ? qv.Value : new int?();
            int? intVal = lhs.HasValue ? lhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value & val.Value;
        }

        /// <summary>
        /// Both bytes widen to int, so the result lies between 0 and 255 even though its type is
        /// int.
        /// </summary>
        public static int operator &(ElementValue lhs, byte rhs)
        {
            return lhs.ToInternal<byte>() & rhs;
        }

        public static int operator &(byte lhs, ElementValue rhs)
        {
            return lhs & rhs.ToInternal<byte>();
        }

        public static int? operator &(ElementValue lhs, byte? rhs)
        {
            // Same null handling as the ushort? form: each byte? is lifted to int? and a missing
            // side short-circuits to null.
            var qv = lhs.ToInternal<byte?>();
            int? intVal = qv.HasValue ? qv.Value : new int?();
            int? val = rhs.HasValue ? rhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value & val.Value;
        }

        public static int? operator &(byte? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<byte?>();
            int? val = qv.HasValue ? qv.Value : new int?();
            int? intVal = lhs.HasValue ? lhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value & val.Value;
        }

        /// <summary>
        /// The char's UTF-16 code unit is promoted to int, e.g. 'a' (0x61) &amp; '_' (0x5F) = 0x41,
        /// returned as the int 65 and not as 'A'.
        /// </summary>
        public static int operator &(ElementValue lhs, char rhs)
        {
            return lhs.ToInternal<char>() & rhs;
        }

        public static int operator &(char lhs, ElementValue rhs)
        {
            return lhs & rhs.ToInternal<char>();
        }

        public static int? operator &(ElementValue lhs, char? rhs)
        {
            // A null char? on either side gives null, and otherwise the two code units are ANDed
            // as ints.
            var qv = lhs.ToInternal<char?>();
            int? intVal = qv.HasValue ? qv.Value : new int?();
            int? val = rhs.HasValue ? rhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value & val.Value;
        }

        public static int? operator &(char? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<char?>();
            int? val = qv.HasValue ? qv.Value : new int?();
            int? intVal = lhs.HasValue ? lhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value & val.Value;
        }

        /// <summary>
        /// OR for 64-bit signed values, e.g. 0x100 | 0x001 = 0x101.
        /// </summary>
        public static long operator |(ElementValue lhs, long rhs)
        {
            return lhs.ToInternal<long>() | rhs;
        }

        public static long operator |(long lhs, ElementValue rhs)
        {
            return lhs | rhs.ToInternal<long>();
        }

        /// <summary>
        /// Null from either side gives null, even though OR with a present value could otherwise
        /// only add bits.
        /// </summary>
        public static long? operator |(ElementValue lhs, long? rhs)
        {
            var qv = lhs.ToInternal<long?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value | rhs.Value;
        }

        public static long? operator |(long? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<long?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value | qv.Value;
        }

        /// <summary>
        /// The ElementValue is read as int, and the OR keeps int width with no promotion.
        /// </summary>
        public static int operator |(ElementValue lhs, int rhs)
        {
            return lhs.ToInternal<int>() | rhs;
        }

        public static int operator |(int lhs, ElementValue rhs)
        {
            return lhs | rhs.ToInternal<int>();
        }

        public static int? operator |(ElementValue lhs, int? rhs)
        {
            var qv = lhs.ToInternal<int?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value | rhs.Value;
        }

        public static int? operator |(int? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<int?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value | qv.Value;
        }

        /// <summary>
        /// Sign extension matters for OR too: short -32768 (0x8000) | (short)1 becomes 0xFFFF8001,
        /// which is -32767 as int and not 32769.
        /// </summary>
        public static int operator |(ElementValue lhs, short rhs)
        {
            return lhs.ToInternal<short>() | rhs;
        }

        public static int operator |(short lhs, ElementValue rhs)
        {
            return lhs | rhs.ToInternal<short>();
        }

        /// <summary>
        /// Same widening sequence as the short? AND overload, with OR as the final step.
        /// </summary>
        public static int? operator |(ElementValue lhs, short? rhs)
        {
            var val = lhs.ToInternal<short?>();
            var val2 = rhs;
            int? val1 = !val2.HasValue ? new int?() : new int?(val2.GetValueOrDefault());
            int? nullable;
            // A failed conversion forces nullable to null through the reset val2, so the null test
            // below returns null.
            if (!val.HasValue)
            {
                val2 = new short?();
                nullable = val2.HasValue ? new int?(val2.GetValueOrDefault()) : new int?();
            }
            else
                nullable = new int?(val.GetValueOrDefault());
            int? nullable1 = nullable;
            if (!val1.HasValue || !nullable1.HasValue)
                return null;
            return val1.Value | nullable1.Value;
        }

        /// <summary>
        /// Left operand is lifted to int? first, and the ElementValue conversion decides whether
        /// the second value exists.
        /// </summary>
        public static int? operator |(short? lhs, ElementValue rhs)
        {
            var val1 = lhs;
            var val2 = rhs.ToInternal<short?>();
            int? nullable1 = !val1.HasValue ? new int?() : new int?(val1.GetValueOrDefault());
            int? nullable2;
            if (!val2.HasValue)
            {
                // val1 is free to reuse as a null scratch here, because nullable1 already holds
                // the left value.
                val1 = new short?();
                nullable2 = val1.HasValue ? new int?(val1.GetValueOrDefault()) : new int?();
            }
            else
                nullable2 = new int?(val2.GetValueOrDefault());
            int? val3 = nullable2;
            if (!nullable1.HasValue || !val3.HasValue)
                return null;
            return nullable1.Value | val3.Value;
        }

        /// <summary>
        /// Stays in ulong, so setting the top bit, e.g. 0 | 0x8000000000000000, gives
        /// 9223372036854775808.
        /// </summary>
        public static ulong operator |(ElementValue lhs, ulong rhs)
        {
            return lhs.ToInternal<ulong>() | rhs;
        }

        public static ulong operator |(ulong lhs, ElementValue rhs)
        {
            return lhs | rhs.ToInternal<ulong>();
        }

        public static ulong? operator |(ElementValue lhs, ulong? rhs)
        {
            var qv = lhs.ToInternal<ulong?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value | rhs.Value;
        }

        public static ulong? operator |(ulong? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<ulong?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value | qv.Value;
        }

        public static uint operator |(ElementValue lhs, uint rhs)
        {
            return lhs.ToInternal<uint>() | rhs;
        }

        public static uint operator |(uint lhs, ElementValue rhs)
        {
            return lhs | rhs.ToInternal<uint>();
        }

        /// <summary>
        /// uint? form: null if either side is absent, otherwise an unsigned 32-bit OR.
        /// </summary>
        public static uint? operator |(ElementValue lhs, uint? rhs)
        {
            var qv = lhs.ToInternal<uint?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value | rhs.Value;
        }

        public static uint? operator |(uint? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<uint?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value | qv.Value;
        }

        /// <summary>
        /// ushort is zero-extended before the OR, so 0x8000 | 1 gives 32769 as a positive int.
        /// </summary>
        public static int operator |(ElementValue lhs, ushort rhs)
        {
            return lhs.ToInternal<ushort>() | rhs;
        }

        public static int operator |(ushort lhs, ElementValue rhs)
        {
            return lhs | rhs.ToInternal<ushort>();
        }

        public static int? operator |(ElementValue lhs, ushort? rhs)
        {
            // The ElementValue is converted as ushort? and then widened, so its upper 16 bits of
            // the int are always zero.
            var qv = lhs.ToInternal<ushort?>();
            int? intVal = qv.HasValue ? qv.Value : new int?();
            int? val = rhs.HasValue ? rhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value | val.Value;
        }

        public static int? operator |(ushort? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<ushort?>();
            int? val = qv.HasValue ? qv.Value : new int?();
            int? intVal = lhs.HasValue ? lhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value | val.Value;
        }

        /// <summary>
        /// The byte OR result fits in 0 to 255 but is typed int, so callers need a cast to store it
        /// back into a byte.
        /// </summary>
        public static int operator |(ElementValue lhs, byte rhs)
        {
            return lhs.ToInternal<byte>() | rhs;
        }

        public static int operator |(byte lhs, ElementValue rhs)
        {
            return lhs | rhs.ToInternal<byte>();
        }

        public static int? operator |(ElementValue lhs, byte? rhs)
        {
            // Each byte? side is lifted to int?, and a missing side returns null before any OR is
            // done.
            var qv = lhs.ToInternal<byte?>();
            int? intVal = qv.HasValue ? qv.Value : new int?();
            int? val = rhs.HasValue ? rhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value | val.Value;
        }

        public static int? operator |(byte? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<byte?>();
            int? val = qv.HasValue ? qv.Value : new int?();
            int? intVal = lhs.HasValue ? lhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value | val.Value;
        }

        /// <summary>
        /// 'A' (65) | ' ' (32) gives 97, the code unit of 'a', returned as int, so a cast is needed
        /// to get a char back.
        /// </summary>
        public static int operator |(ElementValue lhs, char rhs)
        {
            return lhs.ToInternal<char>() | rhs;
        }

        public static int operator |(char lhs, ElementValue rhs)
        {
            return lhs | rhs.ToInternal<char>();
        }

        public static int? operator |(ElementValue lhs, char? rhs)
        {
            // The char? conversion result is widened to int? and combined only when both sides
            // carry a value.
            var qv = lhs.ToInternal<char?>();
            int? intVal = qv.HasValue ? qv.Value : new int?();
            int? val = rhs.HasValue ? rhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value | val.Value;
        }

        public static int? operator |(char? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<char?>();
            int? val = qv.HasValue ? qv.Value : new int?();
            int? intVal = lhs.HasValue ? lhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value | val.Value;
        }

        /// <summary>
        /// XOR is its own inverse: x ^ k ^ k returns x for any long k.
        /// </summary>
        public static long operator ^(ElementValue lhs, long rhs)
        {
            return lhs.ToInternal<long>() ^ rhs;
        }

        public static long operator ^(long lhs, ElementValue rhs)
        {
            return lhs ^ rhs.ToInternal<long>();
        }

        public static long? operator ^(ElementValue lhs, long? rhs)
        {
            // Null from the conversion or a null rhs gives null, and otherwise a 64-bit XOR.
            var qv = lhs.ToInternal<long?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value ^ rhs.Value;
        }

        public static long? operator ^(long? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<long?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value ^ qv.Value;
        }

        /// <summary>
        /// Example: 0b1100 ^ 0b1010 = 0b0110, which is 6.
        /// </summary>
        public static int operator ^(ElementValue lhs, int rhs)
        {
            return lhs.ToInternal<int>() ^ rhs;
        }

        public static int operator ^(int lhs, ElementValue rhs)
        {
            return lhs ^ rhs.ToInternal<int>();
        }

        public static int? operator ^(ElementValue lhs, int? rhs)
        {
            var qv = lhs.ToInternal<int?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value ^ rhs.Value;
        }

        public static int? operator ^(int? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<int?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value ^ qv.Value;
        }

        /// <summary>
        /// Sign extension flips the upper bits as well: short -1 ^ (short)0x00FF becomes 0xFFFFFFFF
        /// ^ 0x000000FF = -256.
        /// </summary>
        public static int operator ^(ElementValue lhs, short rhs)
        {
            return lhs.ToInternal<short>() ^ rhs;
        }

        public static int operator ^(short lhs, ElementValue rhs)
        {
            return lhs ^ rhs.ToInternal<short>();
        }

        /// <summary>
        /// Same int? widening as the short? AND and OR overloads, finishing with XOR.
        /// </summary>
        public static int? operator ^(ElementValue lhs, short? rhs)
        {
            var val = lhs.ToInternal<short?>();
            var val2 = rhs;
            int? val1 = !val2.HasValue ? new int?() : new int?(val2.GetValueOrDefault());
            int? nullable;
            if (!val.HasValue)
            {
                // A failed conversion leaves nullable null through the reset val2, so the result
                // below is null.
                val2 = new short?();
                nullable = val2.HasValue ? new int?(val2.GetValueOrDefault()) : new int?();
            }
            else
                nullable = new int?(val.GetValueOrDefault());
            int? nullable1 = nullable;
            if (!val1.HasValue || !nullable1.HasValue)
                return null;
            return val1.Value ^ nullable1.Value;
        }

        /// <summary>
        /// The left short? is widened first, and the converted ElementValue supplies the right
        /// operand.
        /// </summary>
        public static int? operator ^(short? lhs, ElementValue rhs)
        {
            var val1 = lhs;
            var val2 = rhs.ToInternal<short?>();
            int? nullable1 = !val1.HasValue ? new int?() : new int?(val1.GetValueOrDefault());
            int? nullable2;
            if (!val2.HasValue)
            {
                // Reusing val1 as scratch is harmless here, because nullable1 already holds its
                // widened value.
                val1 = new short?();
                nullable2 = val1.HasValue ? new int?(val1.GetValueOrDefault()) : new int?();
            }
            else
                nullable2 = new int?(val2.GetValueOrDefault());
            int? val3 = nullable2;
            if (!nullable1.HasValue || !val3.HasValue)
                return null;
            return nullable1.Value ^ val3.Value;
        }

        /// <summary>
        /// Unsigned 64-bit XOR, e.g. ulong.MaxValue ^ 1 = 18446744073709551614.
        /// </summary>
        public static ulong operator ^(ElementValue lhs, ulong rhs)
        {
            return lhs.ToInternal<ulong>() ^ rhs;
        }

        public static ulong operator ^(ulong lhs, ElementValue rhs)
        {
            return lhs ^ rhs.ToInternal<ulong>();
        }

        public static ulong? operator ^(ElementValue lhs, ulong? rhs)
        {
            var qv = lhs.ToInternal<ulong?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value ^ rhs.Value;
        }

        public static ulong? operator ^(ulong? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<ulong?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value ^ qv.Value;
        }

        /// <summary>
        /// uint XOR keeps 32 unsigned bits, so 0x80000000 ^ 0 stays 2147483648.
        /// </summary>
        public static uint operator ^(ElementValue lhs, uint rhs)
        {
            return lhs.ToInternal<uint>() ^ rhs;
        }

        public static uint operator ^(uint lhs, ElementValue rhs)
        {
            return lhs ^ rhs.ToInternal<uint>();
        }

        public static uint? operator ^(ElementValue lhs, uint? rhs)
        {
            // Null from either side gives null, and otherwise the two uint values are XORed.
            var qv = lhs.ToInternal<uint?>();
            if (!qv.HasValue || !rhs.HasValue)
                return null;
            return qv.Value ^ rhs.Value;
        }

        public static uint? operator ^(uint? lhs, ElementValue rhs)
        {
            var qv = rhs.ToInternal<uint?>();
            if (!qv.HasValue || !lhs.HasValue)
                return null;
            return lhs.Value ^ qv.Value;
        }

        /// <summary>
        /// Zero extension keeps the result positive: 0xFFFF ^ 0x00FF gives 0xFF00, which is 65280
        /// as int.
        /// </summary>
        public static int operator ^(ElementValue lhs, ushort rhs)
        {
            return lhs.ToInternal<ushort>() ^ rhs;
        }

        public static int operator ^(ushort lhs, ElementValue rhs)
        {
            return lhs ^ rhs.ToInternal<ushort>();
        }

        /// <summary>
        /// Both ushort? operands become int?, a missing one returns null, and present ones are
        /// XORed as zero-extended ints.
        /// </summary>
        public static int? operator ^(ElementValue lhs, ushort? rhs)
        {
            var qv = lhs.ToInternal<ushort?>();
            int? intVal = qv.HasValue ? qv.Value : new int?();
            int? val = rhs.HasValue ? rhs.Value : new int?();
            if (!intVal.HasValue || !val.HasValue)
                return null;
            return intVal.Value ^ val.Value;
        }
        #endregion
    }
}
