/*
 * Encodes and decodes protocol buffer field keys, where the low three bits hold the wire type and
 * the rest hold the tag. It also skips unwanted data: SkipSection moves to an absolute position,
 * and SkipTag consumes one field value according to its wire type. A key read as uint.MaxValue is
 * treated as no field.
 */
using System.IO;

namespace IxbeLix.Repository.Utilities.ProtocolBuffers
{
    internal static class WireTypeExtensions
    {
        public static uint EncodeKey(this WireType wireType, uint tag)
        {
            // E.g. tag 5 with a wire type of value 2 gives 5 << 3 | 2 = 42.
            return tag << 3 | (byte)wireType;
        }

        public static bool ReadFieldKey(this Stream stream, out WireType wireType, out uint tag)
        {
            uint key = VarintEncoder.ReadUInt32(stream);
            
            if (key == uint.MaxValue)
            {
                wireType = WireType.Varint;
                tag = 0;
                return false;
            }

            wireType = (WireType)(key & 7);
            tag = key >> 3;

            // The key is accepted only with a nonzero tag and a wire type below 6; e.g. key 42
            // gives wire type 2 and tag 5.
            return (tag > 0 && (byte)wireType < 6);
        }

        public static WireType ReadWireType(this Stream stream)
        {
            uint key = VarintEncoder.ReadUInt32(stream);

            if (key == uint.MaxValue)
                return WireType.Varint;

            return (WireType)(key & 7);
        }

        public static void SkipSection(this Stream stream, long endPosition)
        {
            if (stream.CanSeek)
            {
                stream.Seek(endPosition, SeekOrigin.Begin);
            }
            else
            {
                // Without seeking, the bytes between the current position and endPosition are read
                // and dropped; reading stops early if the stream ends.
                if (stream.Position > endPosition)
                    return;

                var bytes = new byte[endPosition - stream.Position];
                var offset = 0;
                int read;
                while (offset < bytes.Length && (read = stream.Read(bytes, offset, bytes.Length - offset)) > 0)
                    offset += read;
            }
        }

        public static void SkipTag(this WireType wireType, Stream stream, uint tag)
        {
            switch (wireType)
            {
                case WireType.Fixed32:
                    Fixed32BitEncoder.ReadUInt32(stream);
                    break;

                case WireType.Fixed64:
                    Fixed64BitEncoder.ReadUInt64(stream);
                    break;

                case WireType.LengthDelimited:
                    LengthDelimitedEncoder.ReadBytes(stream);
                    break;

                case WireType.Varint:
                    // Bytes are consumed until the last byte of the varint, whatever its length.
                    SkipVarint(stream);
                    break;

                default:
                    throw new IxbeLix.Common.Exceptions.RuleException(
                        string.Format("Cannot skip unhandled tag #{0} because it is unhandled wiretype '{1}'.", tag, wireType));
            }
        }

        private static void SkipVarint(Stream stream)
        {
            int b;
            // Every byte with the high bit set continues the varint; a byte below 0x80, or -1 at
            // end of stream, ends the loop.
            do
            {
                b = stream.ReadByte();
            } while (b >= 0x80);
        }
    }
}
