/*
 * Writes and reads length-delimited protocol buffer fields: a varint key from the tag, a varint
 * byte count, then the payload. Strings are UTF-8 and a null string is written as length zero; on
 * reading, any zero length yields null. Reads go through ReadPayload, which copies in chunks and
 * fails with EndOfStreamException when the stream runs short.
 */
using System;
using System.IO;
using System.Text;

namespace IxbeLix.Repository.Utilities.ProtocolBuffers
{
    internal static class LengthDelimitedEncoder
    {
        public static void WriteField(Stream stream, uint tag, byte[] bytes)
        {
            VarintEncoder.WriteValue(stream, WireType.LengthDelimited.EncodeKey(tag));
            VarintEncoder.WriteValue(stream, (uint)bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteField(Stream stream, uint tag, string value)
        {
            VarintEncoder.WriteValue(stream, WireType.LengthDelimited.EncodeKey(tag));

            // A null value is encoded as a single zero byte, the varint for length zero, with no
            // payload.
            if (value == null)
            {
                stream.WriteByte(0);
                return;
            }

			byte[] bytes = Encoding.UTF8.GetBytes(value);
            VarintEncoder.WriteValue(stream, (uint)bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteField(Stream stream, uint tag)
        {
            VarintEncoder.WriteValue(stream, WireType.LengthDelimited.EncodeKey(tag));
            stream.WriteByte(0);
        }

        public static byte[] ReadBytes(Stream stream)
        {
            uint length = VarintEncoder.ReadUInt32(stream);
            return ReadPayload(stream, length);
        }      

        public static string ReadString(Stream stream)
        {
            uint length = VarintEncoder.ReadUInt32(stream);
            
            // Zero length returns null, so a written null and a written empty string both read
            // back as null.
            if(length < 1)
                return null;

            var bytes = ReadPayload(stream, length);
            return Encoding.UTF8.GetString(bytes,0, bytes.Length);
        }

        private static byte[] ReadPayload(Stream stream, uint length)
        {
            // On a seekable stream, a length beyond the remaining bytes fails before any buffer is
            // filled.
            if (stream.CanSeek && length > stream.Length - stream.Position)
                throw new EndOfStreamException();

            var buffer = new MemoryStream();
            // Reads use chunks of at most 81920 bytes; e.g. length 200000 takes reads of 81920,
            // 81920 and 36160, or more reads if Read returns less.
            var chunk = new byte[Math.Min(length, 81920u)];
            long remaining = length;
            while (remaining > 0)
            {
                int read = stream.Read(chunk, 0, (int)Math.Min(remaining, chunk.Length));
                if (read <= 0)
                    throw new EndOfStreamException();
                buffer.Write(chunk, 0, read);
                remaining -= read;
            }
            return buffer.ToArray();
        }

        public static string ReadFieldString(Stream stream)
        {
            WireType wireType = stream.ReadWireType();

            if (wireType != WireType.LengthDelimited)
                return null;

            return ReadString(stream);
        }

        public static uint ReadFieldLength(Stream stream)
        {
            return VarintEncoder.ReadUInt32(stream);
        }
    }
}
