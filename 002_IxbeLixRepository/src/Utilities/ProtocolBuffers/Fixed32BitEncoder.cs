using System;
using System.IO;

namespace IxbeLix.Repository.Utilities.ProtocolBuffers
{
    internal static class Fixed32BitEncoder
    {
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


        public static uint ReadUInt32(Stream stream)
        {
            var bytes = new byte[4];
            // The return count is not checked, so a short stream leaves trailing zero bytes in the
            // value.
            stream.Read(bytes, 0, 4);
            return (uint)BitConverter.ToInt32(bytes, 0);
        }

        public static int ReadInt32(Stream stream)
        {
            var bytes = new byte[4];
            stream.Read(bytes, 0, 4);
            return BitConverter.ToInt32(bytes, 0);
        }   
    }
}
