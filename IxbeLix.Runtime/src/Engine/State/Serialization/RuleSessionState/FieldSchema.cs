/*
 * Describes one field of a serialized rule-session state message: its tag, name, rule, scalar
 * type, IxbeLix type and the value info it is bound to. A schema is either built from a value info
 * for writing, or read back by ReadSchema without one and bound later through
 * AlignSchemaWithInfos. WriteSchema and ReadSchema use field numbers 1 to 5 for the same five
 * properties. WriteFieldValue and ReadFieldValue then move the field's value through encoder and
 * decoder tables indexed by the IxbeLix type, and both dereference the value info, so they need an
 * active schema.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Utilities.ProtocolBuffers;
using System.IO;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
    internal sealed class FieldSchema
    {
        private readonly uint _tag;
        private readonly string _fieldName;
        private readonly MessageFieldRule _fieldRule;
        private readonly ScalarValueType _scalarType;
        private readonly IxbeLixDataType _ixbeLixType;
        private IValueInfo _valueInfo;

        public uint Tag => _tag;
        public string FieldName => _fieldName;
        public MessageFieldRule FieldRule => _fieldRule;
        public ScalarValueType ScalarType => _scalarType;
        public IxbeLixDataType IxbeLixType => _ixbeLixType;
        public IValueInfo ValueInfo => _valueInfo;
        /// <summary>
        /// A schema read from a stream stays inactive until AlignSchemaWithInfos gives it a value
        /// info.
        /// </summary>
        public bool IsActive => _valueInfo != null;

        public FieldSchema(uint tag, IValueInfo valueInfo)
        {
            _tag = tag;
            _valueInfo = valueInfo;
            // Collections map to Repeated and all other values to Optional; types with no IxbeLix
            // or scalar mapping fall back to Any and String.
            _fieldRule = valueInfo.IsCollection ? MessageFieldRule.Repeated : MessageFieldRule.Optional;
            _fieldName = valueInfo.Name;
            if (!valueInfo.DataType.TryGetIxbeLixDataType(out _ixbeLixType))
            {
                _ixbeLixType = IxbeLixDataType.Any;
            }
            if (!valueInfo.DataType.TryGetScalerValueType(out _scalarType))
            {
                _scalarType = ScalarValueType.STRING;
            }
        }

        /// <summary>
        /// Used by ReadSchema; it leaves the value info null.
        /// </summary>
        public FieldSchema(uint tag, string fieldName, MessageFieldRule fieldRule, ScalarValueType scalarType, IxbeLixDataType ixbeLixType)
        {
            _tag = tag;
            _fieldRule = fieldRule;
            _fieldName = fieldName;
            _scalarType = scalarType;
            _ixbeLixType = ixbeLixType;
        }

        /// <summary>
        /// WriteFieldValue and ReadFieldValue dereference the value info, so a schema from
        /// ReadSchema must be bound here before they are called.
        /// </summary>
        internal void AlignSchemaWithInfos(IValueInfo valueInfo)
        {
            _valueInfo = valueInfo;
        }

        /// <summary>
        /// Enum values are written as their byte-cast numbers, which ReadSchema range-checks
        /// against each enum's last member.
        /// </summary>
        public void WriteSchema(Stream stream)
        {
            VarintEncoder.WriteField(stream, 1, _tag);
            LengthDelimitedEncoder.WriteField(stream, 2, _fieldName);
            VarintEncoder.WriteField(stream, 3, (byte)_fieldRule);
            VarintEncoder.WriteField(stream, 4, (byte)_scalarType);
            VarintEncoder.WriteField(stream, 5, (byte)_ixbeLixType);
        }

        public static FieldSchema ReadSchema(Stream stream, uint length)
        {
            // The record ends length bytes past the current position; stopping there keeps the
            // loop from reading into the next record.
            long maxPosition = stream.Position + length;
            uint tag = 0u;
            string fieldName = null;
            // Absent fields keep 0xFF, which the final check compares against the highest member
            // of each enum.
            byte fieldRule = 0xFF;
            byte scalarType = 0xFF;
            byte ixbeLixType = 0xFF;
            uint next;
            WireType wireType;
            while (stream.CanRead && stream.Position < maxPosition)
            {
                // If no key can be read, the rest of the record is skipped up to its end and
                // reading stops.
                if (!stream.ReadFieldKey(out wireType, out next))
                {
                    stream.SkipSection(maxPosition);
                    break;
                }
                switch (next)
                {
                    case 1:
                        tag = VarintEncoder.ReadUInt32(stream);
                        break;
                    case 2:
                        fieldName = LengthDelimitedEncoder.ReadString(stream);
                        break;
                    case 3:
                        fieldRule = (byte)VarintEncoder.ReadUInt32(stream);
                        break;
                    case 4:
                        scalarType = (byte)VarintEncoder.ReadUInt32(stream);
                        break;
                    case 5:
                        ixbeLixType = (byte)VarintEncoder.ReadUInt32(stream);
                        break;
                    default:
                        // Unknown field numbers are skipped by their wire type, so records
                        // carrying extra fields still read.
                        wireType.SkipTag(stream, next);
                        break;
                }
            }
            // A schema is returned only with a non-zero tag, a name and each enum byte within
            // range; a record with tag 0 or no name yields null.
            if (tag > 0u && fieldName != null && fieldRule <= (byte)MessageFieldRule.Repeated && scalarType <= (byte)ScalarValueType.Guid && ixbeLixType <= (byte)IxbeLixDataType.Any)
            {
                return new FieldSchema(tag, fieldName, (MessageFieldRule)fieldRule, (ScalarValueType)scalarType, (IxbeLixDataType)ixbeLixType);
            }
            return null;

        }

        public void WriteFieldValue(Stream stream, StateContainer container, IxbeLix.Runtime.Engine.Dependencies.DependencyScope scope, long frameId, IxbeLix.Runtime.Engine.IValueStack stack)
        {
            // Fields missing from the container, non-calculated fields never assigned, and null
            // values write nothing, so the field is simply absent from the output.
            if (!container.HasElement(_valueInfo))
            {
                return;
            }
            var elem = container.GetElement(_valueInfo);
            if (!_valueInfo.IsCalculatedField && !elem.HasBeenAssigned)
            {
                return;
            }
            var val = elem.GetValue(scope, frameId, stack);
            if (val == null)
            {
                return;
            }
            // The encoder is chosen by the numeric IxbeLixType, so the enum order must match the
            // Encoders table.
            IxbeLixDataTypeEncoder.Encoders[(int)_ixbeLixType](stream, _tag, val);
        }

        public void ReadFieldValue(Stream stream, object[] values, uint index)
        {
            // For a collection each call decodes one element and appends it to a list of uint
            // created on the first call, so repeated entries in the stream build up the list; for
            // other fields a later entry overwrites an earlier one.
            if (_valueInfo.IsCollection)
            {
                List<uint> idents;
                if (values[index] == null)
                {
                    values[index] = idents = new List<uint>();
                }
                else
                {
                    idents = (List<uint>)values[index];
                }
                idents.Add((uint)IxbeLixDataTypeEncoder.Decoders[(int)_ixbeLixType](stream));
            }
            else
            {
                values[index] = IxbeLixDataTypeEncoder.Decoders[(int)_ixbeLixType](stream);
            }
        }
    }
}
