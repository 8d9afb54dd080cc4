using System;
using System.IO;

namespace IxbeLix.Repository.Utilities.ProtocolBuffers
{
    internal static class Fixed64BitEncoder
    {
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
            // The return count is not checked, so a short stream leaves trailing zero bytes in the
            // value.
            stream.Read(bytes, 0, 8);
            return (ulong)BitConverter.ToInt64(bytes, 0);
        }

        public static long ReadInt64(Stream stream)
        {
            var bytes = new byte[8];
            stream.Read(bytes, 0, 8);
            return BitConverter.ToInt64(bytes, 0);
        }   
    }
}
