/*
 * Field rules and scalar value types for a protocol buffer encoding, each stored as one byte.
 */
using System.Text;
using Encoding = System.Text.Encoding;

namespace IxbeLix.Repository.Utilities.ProtocolBuffers
{
    enum MessageFieldRule : byte
    {
        Required,
        Optional,
        Repeated
    }

    enum ScalarValueType : byte
    {
        DOUBLE,
        FLOAT,
        INT32,
        INT64,
        UINT32,
        UINT64,
        SINT32,
        SINT64,
        FIXED32,
        FIXED64,
        SFIXED32,
        SFIXED64,
        BOOL,
        STRING,
        BYTES,
        /// <summary>
        /// Guid, value 15, comes after the fifteen standard protobuf scalar names.
        /// </summary>
        Guid
    }
}
