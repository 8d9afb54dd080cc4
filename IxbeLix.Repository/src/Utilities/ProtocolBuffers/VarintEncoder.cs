/*
 * Encodes and decodes protocol-buffer varints: integers split into 7-bit groups, lowest first,
 * with bit 7 of a byte set when another byte follows. The WriteField overloads write a key through
 * WriteValue with WireType.Varint and then the value, while WriteValue and WriteValueZigZag write
 * a bare value. Zigzag forms map signed numbers to unsigned ones so that negatives of small
 * magnitude stay short. Readers pull single bytes with ReadByte and unroll the group loop,
 * stopping at the first byte below 128.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace IxbeLix.Repository.Utilities.ProtocolBuffers
{
    internal static class VarintEncoder
    {
        /// <summary>
        /// Both 0 and 1 are below 128, so a bool is always a complete one-byte varint.
        /// </summary>
        internal static void WriteField(Stream stream, uint tag, bool value)
        {
            VarintEncoder.WriteValue(stream, WireType.Varint.EncodeKey(tag));
            stream.WriteByte(value ? (byte)1 : (byte)0);
        }

        public static void WriteField(Stream stream, uint tag, byte value)
        {
            VarintEncoder.WriteValue(stream, WireType.Varint.EncodeKey(tag));

            byte[] bytes;

            // Values of 128 and above take two bytes, the second holding the top bit: 200 is
            // written as 200, 1.
            if (value < 128)
            {
                bytes = new[] { value };
            }
            else
            {
                bytes = new[] { value, (byte)1 };
            }

            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteField(Stream stream, uint tag, uint value)
        {
            VarintEncoder.WriteValue(stream, WireType.Varint.EncodeKey(tag));

            // Seven bits per byte, low group first, with the high bit set on all but the last: 300
            // is written as 0xAC, 0x02.
            var storage = (byte)(value & 127);
            value >>= 7;

            while (value > 0)
            {
                stream.WriteByte((byte)(storage | 128));
                storage = (byte)(value & 127);
                value >>= 7;
            }

            // The last group goes out without bit 7. Value 0 skips the loop and writes a single
            // 0x00, while uint.MaxValue takes five bytes.
            stream.WriteByte(storage);

        }

        /// <summary>
        /// Same loop as the uint overload but on 64 bits, so values need up to ten bytes:
        /// ulong.MaxValue fills nine full groups and puts one bit in the tenth.
        /// </summary>
        public static void WriteField(Stream stream, uint tag, ulong value)
        {
            VarintEncoder.WriteValue(stream, WireType.Varint.EncodeKey(tag));

            var storage = (byte)(value & 127);
            value >>= 7;

            while (value > 0)
            {
                stream.WriteByte((byte)(storage | 128));
                storage = (byte)(value & 127);
                value >>= 7;
            }

            stream.WriteByte(storage);
        }

        public static void WriteValue(Stream stream, bool value)
        {
            stream.WriteByte(value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Writes the varint with no key; the field writers in this namespace use it for the keys
        /// from EncodeKey, so a key such as 42 is a single byte.
        /// </summary>
        public static void WriteValue(Stream stream, uint value)
        {
            var storage = (byte)(value & 127);
            value >>= 7;

            while (value > 0)
            {
                stream.WriteByte((byte) (storage | 128));
                storage = (byte) (value & 127);
                value >>= 7;
            }

            stream.WriteByte(storage);
        }

        /// <summary>
        /// value &lt;&lt; 1 moves the magnitude up one bit, and the arithmetic value &gt;&gt; 63 is
        /// all ones for negatives. So 0, -1, 1, -2 map to 0, 1, 2, 3: -2 gives -4 ^ -1 = 3, a
        /// single byte.
        /// </summary>
        public static void WriteFieldZigZag(Stream stream, uint tag, long value)
        {
            VarintEncoder.WriteValue(stream, WireType.Varint.EncodeKey(tag));

            // zigzag encoding
            var chunk = (ulong)((value << 1) ^ (value >> 63));

            var storage = (byte)(chunk & 127);
            chunk >>= 7;

            while (chunk > 0)
            {
                stream.WriteByte((byte)(storage | 128));
                storage = (byte)(chunk & 127);
                chunk >>= 7;
            }

            stream.WriteByte(storage);

        }

        /// <summary>
        /// The 32-bit form uses &gt;&gt; 31 and writes no key; int.MinValue maps to uint.MaxValue,
        /// which takes five bytes.
        /// </summary>
        public static void WriteValueZigZag(Stream stream, int value)
        {
            // zigzag encoding + best chunking
            var chunk = (uint)((value << 1) ^ (value >> 31));

            var storage = (byte)(chunk & 127);
            chunk >>= 7;

            while (chunk > 0)
            {
                stream.WriteByte((byte) (storage | 128));
                storage = (byte) (chunk & 127);
                chunk >>= 7;
            }

            stream.WriteByte(storage);
        }

        /// <summary>
        /// ReadWireType consumes the whole key and keeps only its low three bits, so the tag number
        /// is discarded and not checked.
        /// </summary>
        public static uint ReadFieldUint32(Stream stream)
        {
            var wireType = (byte)stream.ReadWireType();

            // A key of another wire type gives 0 and its payload is left unread.
            if (wireType != (byte)WireType.Varint)
                return 0;

            return VarintEncoder.ReadUInt32(stream);
        }

        /// <summary>
        /// Same key handling as ReadFieldUint32, after which the value is zigzag-decoded.
        /// </summary>
        public static int ReadFieldInt32ZigZag(Stream stream)
        {
            var wireType = (byte)stream.ReadWireType();

            if (wireType != (byte)WireType.Varint)
                return 0;

            return VarintEncoder.ReadInt32ZigZag(stream);
        }

        public static int ReadInt32ZigZag(Stream stream)
        {
            // ReadByte returns -1 at end of stream, which cast to uint counts as a continuation
            // byte.
            uint storage = (uint)stream.ReadByte();
            // A byte below 128 is the whole value. Decoding halves it and flips all bits when the
            // low bit is set, so byte 3 gives 1 ^ -1 = -2 and byte 4 gives 2.
            if (storage < 128)
                return (int)((storage >> 1) ^ -(storage & 0x01));

            // Each later byte adds its low seven bits seven places higher than the byte before it.
            uint chunk = storage & 0x7F;

            storage = (uint)stream.ReadByte();
            chunk |= (storage & 0x7F) << 7;
            if (storage < 128)
                return (int)((chunk >> 1) ^ -(chunk & 0x01));

            storage = (uint)stream.ReadByte();
            chunk |= (storage & 0x7F) << 14;
            if (storage < 128)
                return (int)((chunk >> 1) ^ -(chunk & 0x01));

            storage = (uint)stream.ReadByte();
            chunk |= (storage & 0x7F) << 21;
            if (storage < 128)
                return (int)((chunk >> 1) ^ -(chunk & 0x01));

            storage = (uint)stream.ReadByte();
            chunk |= (storage & 0x7F) << 28;
            // The fifth byte is the last for 32 bits; higher bits in it are shifted out.
            return (int)((chunk >> 1) ^ -(chunk & 0x01));
        }

        /// <summary>
        /// Same unrolled decoding as ReadInt32ZigZag, widened to ulong with up to ten bytes and
        /// shifts of 7 through 63.
        /// </summary>
        public static long ReadInt64ZigZag(Stream stream)
        {
            ulong storage = (ulong)stream.ReadByte();
            if (storage < 128)
                return ((long)storage >> 1) ^ (-((long)storage & 0x01));

            ulong chunk = storage & 0x7F;

            storage = (ulong)stream.ReadByte();
            chunk |= (storage & 0x7F) << 7;
            if (storage < 128)
                return ((long)chunk >> 1) ^ (-((long)chunk & 0x01));

            storage = (ulong)stream.ReadByte();
            chunk |= (storage & 0x7F) << 14;
            if (storage < 128)
                return ((long)chunk >> 1) ^ (-((long)chunk & 0x01));

            storage = (ulong)stream.ReadByte();
            chunk |= (storage & 0x7F) << 21;
            if (storage < 128)
                return ((long)chunk >> 1) ^ (-((long)chunk & 0x01));

            storage = (ulong)stream.ReadByte();
            chunk |= (storage & 0x7F) << 28;
            if (storage < 128)
                return ((long)chunk >> 1) ^ (-((long)chunk & 0x01));

            storage = (ulong)stream.ReadByte();
            chunk |= (storage & 0x7F) << 35;
            if (storage < 128)
                return ((long)chunk >> 1) ^ (-((long)chunk & 0x01));

            storage = (ulong)stream.ReadByte();
            chunk |= (storage & 0x7F) << 42;
            if (storage < 128)
                return ((long)chunk >> 1) ^ (-((long)chunk & 0x01));

            storage = (ulong)stream.ReadByte();
            chunk |= (storage & 0x7F) << 49;
            if (storage < 128)
                return ((long)chunk >> 1) ^ (-((long)chunk & 0x01));

            storage = (ulong)stream.ReadByte();
            chunk |= (storage & 0x7F) << 56;
            if (storage < 128)
                return ((long)chunk >> 1) ^ (-((long)chunk & 0x01));

            storage = (ulong)stream.ReadByte();
            chunk |= (storage & 0x7F) << 63;
            // The tenth byte supplies only bit 63.
            return (long)(chunk >> 1) ^ (-((long)chunk & 0x01));
        }

        /// <summary>
        /// Plain varint without zigzag, unrolled for at most five bytes.
        /// </summary>
        public static uint ReadUInt32(Stream stream)
        {
            // At end of stream ReadByte returns -1, which is below 128 and is returned as
            // uint.MaxValue; key readers rely on that value.
            int storage = stream.ReadByte();
            if (storage < 128)
                return ((uint)storage);

            // Bytes 0xAC, 0x02 trace as 0x2C, then 0x2C | 2 << 7 = 300.
            int chunk = storage & 127;

            storage = stream.ReadByte();
            chunk |= (storage & 127) << 7;
            if (storage < 128)
                return ((uint)chunk);

            storage = stream.ReadByte();
            chunk |= (storage & 127) << 14;
            if (storage < 128)
                return ((uint)chunk);

            storage = stream.ReadByte();
            chunk |= (storage & 127) << 21;
            if (storage < 128)
                return ((uint)chunk);

            storage = stream.ReadByte();
            // Reading stops after five bytes regardless of the continuation bit.
            chunk |= (storage & 127) << 28;
            // Only the low four bits of the fifth group fit in 32 bits; the higher ones shift out
            // of the int.
            return ((uint)chunk);
        }  
    }
}
