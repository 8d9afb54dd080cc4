/*
 * Marks a primitive data type as a date and gives its three mappings: XSD date, a 32-bit fixed
 * scalar and the DATE state type. Each Try override sets its out value and returns true to report
 * that a mapping exists. Initialize and AppendInfoUsages only call the base.
 */
using IxbeLix.Common.Xml.Schema;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Utilities.ProtocolBuffers;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Date primitive, mapped to XSD date, FIXED32 scalar and DATE state type.
    /// </summary>
    internal class DateDataTypeInfo : PrimitiveDataTypeInfo, IDateDataTypeInfo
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
        /// Fixed to true for every instance of this type.
        /// </summary>
        public override bool IsDate
        {
            get { return true; }
        }

        protected override bool TryGetXsdDataType(out XsdDataType xsdDataType)
        {
            xsdDataType = XsdDataType.Date;
            // Returning true reports that a mapping exists. Returning false would report none.
            return true;
        }

        /// <summary>
        /// Stored as a 32-bit fixed scalar, while DateTime uses 64 bits.
        /// </summary>
        protected override bool TryGetScalerValueType(out ScalarValueType scalarValueType)
        {
            scalarValueType = ScalarValueType.FIXED32;
            return true;
        }

        protected override bool TryGetIxbeLixDataType(out IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType ixbeLixDataType)
        {
            ixbeLixDataType = IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType.DATE;
            return true;
        }
    }
}
