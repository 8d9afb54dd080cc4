/*
 * Marks a primitive data type as a date-time and gives its three mappings: XSD dateTime, a 64-bit
 * fixed scalar and the DATETIME state type. Each Try override sets its out value and returns true
 * to report that a mapping exists. The Initialize and AppendInfoUsages overrides add nothing
 * beyond the base calls.
 */
using System;

using IxbeLix.Common.Xml.Schema;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Utilities.ProtocolBuffers;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// DateTime primitive, mapped to XSD dateTime, FIXED64 scalar and DATETIME state type.
    /// </summary>
    internal class DateTimeDataTypeInfo : PrimitiveDataTypeInfo, IDateTimeDataTypeInfo
    {

        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        /// <summary>
        /// Fixed to true for every instance, so this type reports itself as a date-time.
        /// </summary>
        public override bool IsDateTime
        {
            get { return true; }
        }

        protected override bool TryGetXsdDataType(out XsdDataType xsdDataType)
        {
            xsdDataType = XsdDataType.DateTime;
            return true;
        }

        /// <summary>
        /// Stored as a 64-bit fixed scalar, while Date uses 32 bits.
        /// </summary>
        protected override bool TryGetScalerValueType(out ScalarValueType scalarValueType)
        {
            scalarValueType = ScalarValueType.FIXED64;
            return true;
        }

        protected override bool TryGetIxbeLixDataType(out IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType ixbeLixDataType)
        {
            // The state type is DATETIME, which is separate from the DATE state type that the date
            // primitive uses.
            ixbeLixDataType = IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType.DATETIME;
            return true;
        }
    }
}
