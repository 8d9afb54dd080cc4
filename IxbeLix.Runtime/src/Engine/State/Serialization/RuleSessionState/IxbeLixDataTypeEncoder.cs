/*
 * Converts rule-session state values to and from a protocol-buffer style binary form, choosing the
 * codec for each IxbeLixDataType from two parallel delegate tables. Encode and Decode are
 * extension methods that use the enum's integer value as an index into Encoders or Decoders and
 * forward the call. Encoders write a tagged field through the shared varint, fixed-width and
 * length-delimited helpers. Decoders take only the stream and read a value, so none of them reads
 * a tag.
 */
using System;
using System.IO;
using IxbeLix.Repository;
using IxbeLix.Repository.Utilities.ProtocolBuffers;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
    /// <summary>
    /// Arrays are indexed by the IxbeLixDataType value, so entry order must match that enum in both
    /// arrays.
    /// </summary>
    internal static class IxbeLixDataTypeEncoder
    {
        /// <summary>
        /// Each encoder casts the boxed value to its expected type, so a value of another type
        /// throws InvalidCastException. Booleans go out as varint 1 or 0, and longs use zig-zag
        /// varints so that small negative numbers stay short.
        /// </summary>
        public static readonly Action<Stream, uint, object>[] Encoders =
        {
            (buffer, tag, value) => LengthDelimitedEncoder.WriteField(buffer, tag, (string)value),
            (buffer, tag, value) => VarintEncoder.WriteFieldZigZag(buffer, tag,  (long)value),
            (buffer, tag, value) => EncodeDecimal(buffer, tag, value),
            (buffer, tag, value) => VarintEncoder.WriteField(buffer, tag,  ((bool)value) ? (uint)1 : 0),
            (buffer, tag, value) => EncodeDate(buffer, tag, value),
            (buffer, tag, value) => EncodeDateTime(buffer, tag, value),
            (buffer, tag, value) => EncodeContainer(buffer, tag, value)
        };

        /// <summary>
        /// Each decoder mirrors the encoder at the same index. A boolean is true only when the
        /// varint equals 1. The container slot returns the raw uint load sequence rather than a
        /// container, because EncodeContainer writes only load sequences.
        /// </summary>
        public static readonly Func<Stream, object>[] Decoders =
        {
            (stream) => DecodeString(stream),
            (stream) => VarintEncoder.ReadInt64ZigZag(stream),
            (stream) => DecodeDecimal(stream),
            (stream) => VarintEncoder.ReadUInt32(stream) == 1,
            (stream) => DecodeDate(stream),
            (stream) => DecodeDateTime(stream),
            (stream) => VarintEncoder.ReadUInt32(stream)
        };

        private static void EncodeDecimal(Stream stream, uint tag, object value)
        {
            // decimal.GetBits returns the lo, mid and hi 32-bit words of the 96-bit integer,
            // followed by a flags word that holds the scale in bits 16 to 23 and the sign in bit
            // 31.
            var components = decimal.GetBits((decimal)value);

            // If value of decimal == 0, just write the bit header value of 0 and bail
            if (components[0] == 0 && components[3] == 0 && components[1] == 0 && components[2] == 0)
            {
                // Only a plain zero with an all-zero flags word reaches here. Negative zero, or a
                // zero with a scale such as 0.00, takes the general path with bitCount 0, so its
                // sign and scale survive.
                LengthDelimitedEncoder.WriteField(stream, tag);
                return;
            }

            // Counts the words up to and including the highest non-zero one. For example, a value
            // below 2^32 gives 1, so mid and hi are never written.
            byte bitCount = (byte)(components[2] != 0 ? 3 : components[1] != 0 ? 2 : components[0] != 0 ? 1 : 0);

            // Packs one header byte: the scale is masked from bits 16 to 20 (enough for the
            // maximum scale of 28) and moved to bits 2 to 6, the sign moves from bit 31 to bit 7,
            // and the word count fills bits 0 to 1. Example: 1.5m has lo 15 and scale 1, giving
            // header 4 | 1 = 5.
            byte sign = (byte)((components[3] & 2_031_616) >> 14 | (components[3] & 2_147_483_648L) >> 24 | bitCount);
            var dataStream = new MemoryStream(16);
            dataStream.WriteByte(sign);

            // Words are written in lo, mid, hi order, each as a varint, so small words take fewer
            // than four bytes.
            for (var i = 0; i < bitCount; ++i)
                VarintEncoder.WriteValue(dataStream, (uint)components[i]);

            LengthDelimitedEncoder.WriteField(stream, tag, dataStream.ToArray());
        }

        private static void EncodeDate(Stream stream, uint tag, object value)
        {
            var date = (Date)value;
            // Puts DateTimeKind (0 to 2) in the top two bits and the whole-day count since
            // DateTime's zero point in the bits below. The integer division drops any remainder
            // smaller than a day.
            var encodedDate = (((int)date.Kind) << 30) | (int)(date.Ticks / TimeSpan.TicksPerDay);
            Fixed32BitEncoder.WriteField(stream, tag, encodedDate);
        }

        private static void EncodeDateTime(Stream stream, uint tag, object value)
        {
            var date = (DateTime)value;
            // The kind goes into bits 62 and 63 and the tick count sits below them. DateTime ticks
            // stay under 2^62, so the two parts do not overlap.
            var encodedDate = (ulong)((int)date.Kind) << 62 | (ulong)date.Ticks;
            Fixed64BitEncoder.WriteField(stream, tag, encodedDate);
        }

        private static void EncodeContainer(Stream stream, uint tag, object value)
        {
            // A single container is stored as its load sequence, and a collection as one repeated
            // field per member, in member order. A value of any other type writes nothing.
            if (value is StateContainer)
            {
                var obj = (StateContainer)value;
                VarintEncoder.WriteField(stream, tag, (uint)obj.LoadSequence);
                return;
            }
            if (value is StateCollection)
            {
                var col = (StateCollection)value;
                foreach (var member in col.GetMembers())
                    VarintEncoder.WriteField(stream, tag, (uint)member.MemberValue.LoadSequence);
            }
        }

        private static string DecodeString(Stream stream)
        {
            // The string is stored as a varint byte length followed by that many UTF-8 bytes. A
            // length of zero gives an empty string.
            var length = (int)VarintEncoder.ReadUInt32(stream);
            var buffer = new byte[length];
            // Reads until all bytes arrive; a stream that ends early raises EndOfStreamException.
            var offset = 0;
            while (offset < length)
            {
                var read = stream.Read(buffer, offset, length - offset);
                if (read <= 0)
                    throw new EndOfStreamException();
                offset += read;
            }
            return System.Text.Encoding.UTF8.GetString(buffer);
        }

        private static decimal DecodeDecimal(Stream stream)
        {
            // The first byte is read as the length prefix of the field that EncodeDecimal wrote. A
            // zero there returns decimal.Zero without reading further, matching the encoder's zero
            // case.
            if (stream.ReadByte() == 0)
                return decimal.Zero;

            var readByte = (byte)stream.ReadByte();
            // Unpacks the header built by EncodeDecimal: bits 0 to 1 give the word count, bits 2
            // to 6 the scale and bit 7 the sign. Header 5 decodes to one word with scale 1, which
            // rebuilds 1.5m from lo 15.
            var bitCount = (byte)(readByte & 3);
            var sign = (readByte & 128) == 128;
            var exponent = (byte)((readByte & 124) >> 2);
            switch (bitCount)
            {
                case 0:
                    // With zero words the sign and scale are still applied, which restores values
                    // such as negative zero or 0.00.
                    return new decimal(0, 0, 0, sign, exponent);
                case 1:
                    // The words are read back in the same lo, mid, hi order they were written.
                    return new decimal((int)VarintEncoder.ReadUInt32(stream), 0, 0, sign, exponent);
                case 2:
                    return new decimal((int)VarintEncoder.ReadUInt32(stream), (int)VarintEncoder.ReadUInt32(stream), 0, sign, exponent);
                case 3:
                    return new decimal((int)VarintEncoder.ReadUInt32(stream), (int)VarintEncoder.ReadUInt32(stream), (int)VarintEncoder.ReadUInt32(stream), sign, exponent);
                default:
                    return decimal.Zero;
            }
        }

        private static Date DecodeDate(Stream stream)
        {
            var encodedDate = Fixed32BitEncoder.ReadUInt32(stream);
            var kind = (DateTimeKind)(int)(encodedDate >> 30);
            // The top two bits give the kind and the low 24 bits give the day count, which is
            // multiplied back into ticks. The result therefore falls at midnight of that day.
            return Date.FromDateTime(new DateTime(((long)encodedDate & 16_777_215) * TimeSpan.TicksPerDay, kind));
        }

        private static DateTime DecodeDateTime(Stream stream)
        {
            var encodedDate = Fixed64BitEncoder.ReadUInt64(stream);
            var kind = (DateTimeKind)(int)(encodedDate >> 62);
            // Clearing the top two bits leaves the original tick count.
            return new DateTime(((long)encodedDate) & 4_611_686_018_427_387_903, kind);
        }

        /// <summary>
        /// Encodes the state tuple inside IxbeLixDataType to the supplied Stream
        /// </summary>
        public static void Encode(this IxbeLixDataType type, Stream buffer, uint tag, object value)
        {
            // The enum value is used directly as the array index, so a value beyond the table
            // throws IndexOutOfRangeException.
            Encoders[(int)type].Invoke(buffer, tag, value);
        }
        
        /// <summary>
        /// Decodes an IxbeLix data type from the given stream
        /// </summary>
        public static object Decode(this IxbeLixDataType type, Stream stream)
        {
            // The decoder must be chosen by the same type that was used to encode, because the
            // stream holds no type marker.
            return Decoders[(int)type].Invoke(stream);
        }
    }
}
