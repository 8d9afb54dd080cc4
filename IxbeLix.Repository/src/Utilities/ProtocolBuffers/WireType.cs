namespace IxbeLix.Repository.Utilities.ProtocolBuffers
{
    /// <summary>
    /// The protocol buffers wire types, stored in the low three bits of a field key, so the
    /// values are fixed.
    /// </summary>
    internal enum WireType : byte
    {
        Varint = 0,
        Fixed64 = 1,
        LengthDelimited = 2,
        StartGroup = 3,
        EndGroup = 4,
        Fixed32 = 5
    }
}
