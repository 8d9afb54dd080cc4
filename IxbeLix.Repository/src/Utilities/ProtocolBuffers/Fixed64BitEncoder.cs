/*
 * Fixed64 fields are a varint key from the tag and WireType.Fixed64 followed by eight raw bytes.
 * The readers take only the eight payload bytes, looping through FillBuffer until all of them have
 * arrived.
 */
using System;
using System.IO;

namespace IxbeLix.Repository.Utilities.ProtocolBuffers
{
    internal static class Fixed64BitEncoder
    {
        /// <summary>
        /// The long cast keeps all 64 bits, so ulong.MaxValue and long -1 produce the same eight
        /// 0xFF bytes.
        /// </summary>
        public static void WriteField(Stream stream, uint tag, ulong value)
        {
            VarintEncoder.WriteValue(stream, WireType.Fixed64.EncodeKey(tag));
            // Writes eight bytes in machine byte order from BitConverter.
            stream.Write(BitConverter.GetBytes((long)value), 0, 8);
        }

        public static void WriteField(Stream stream, uint tag, long value)
        {
            VarintEncoder.WriteValue(stream, WireType.Fixed64.EncodeKey(tag));
            stream.Write(BitConverter.GetBytes(value), 0, 8);
        }


        public static ulong ReadUInt64(Stream stream)
        {
            var bytes = new byte[8];
            // Reads until all eight bytes arrive; a stream that ends early raises EndOfStreamException.
            FillBuffer(stream, bytes);
            return (ulong)BitConverter.ToInt64(bytes, 0);
        }

        public static long ReadInt64(Stream stream)
        {
            var bytes = new byte[8];
            FillBuffer(stream, bytes);
            return BitConverter.ToInt64(bytes, 0);
        }   

        private static void FillBuffer(Stream stream, byte[] buffer)
        {
            var offset = 0;
            while (offset < buffer.Length)
            {
                var read = stream.Read(buffer, offset, buffer.Length - offset);
                // Stream.Read returns 0 here only at end of stream; any positive count advances
                // offset, so a partial read is completed on the next pass.
                if (read == 0)
                    throw new EndOfStreamException();
                offset += read;
            }
        }
    }
}
