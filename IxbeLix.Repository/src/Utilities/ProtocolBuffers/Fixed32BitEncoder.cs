/*
 * Writes and reads protocol-buffer fixed32 fields. The writers emit a varint key built from the
 * tag and WireType.Fixed32, then four raw bytes. The readers take only the four payload bytes, so
 * the key must already have been consumed.
 */
using System;
using System.IO;

namespace IxbeLix.Repository.Utilities.ProtocolBuffers
{
    internal static class Fixed32BitEncoder
    {
        /// <summary>
        /// The cast to int keeps all 32 bits, so 4294967295 is written as four 0xFF bytes, the same
        /// bytes as int -1.
        /// </summary>
        public static void WriteField(Stream stream, uint tag, uint value)
        {
            VarintEncoder.WriteValue(stream, WireType.Fixed32.EncodeKey(tag));
            // Writes four bytes in machine byte order from BitConverter.
            stream.Write(BitConverter.GetBytes((int)value), 0, 4);
        }

        public static void WriteField(Stream stream, uint tag, int value)
        {
            VarintEncoder.WriteValue(stream, WireType.Fixed32.EncodeKey(tag));
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }


        private static void ReadExactly(Stream stream, byte[] bytes)
        {
            var offset = 0;
            while (offset < bytes.Length)
            {
                var read = stream.Read(bytes, offset, bytes.Length - offset);
                // Stream.Read may return fewer bytes than asked, and a zero result means end of
                // stream; without this check the loop would never end.
                if (read <= 0)
                    throw new EndOfStreamException();
                offset += read;
            }
        }

        public static uint ReadUInt32(Stream stream)
        {
            var bytes = new byte[4];
            // Reads until all four bytes arrive; a stream that ends early raises EndOfStreamException.
            ReadExactly(stream, bytes);
            return (uint)BitConverter.ToInt32(bytes, 0);
        }

        public static int ReadInt32(Stream stream)
        {
            var bytes = new byte[4];
            ReadExactly(stream, bytes);
            return BitConverter.ToInt32(bytes, 0);
        }   
    }
}
