/*
 * Describes the decimal primitive data type. It reports itself as decimal and maps to XSD decimal
 * and to the NUMBER saved-state type. For the scalar value type it chooses BYTES, unlike boolean,
 * which has its own BOOL kind. Each Try method sets its value and returns true.
 */
using System;

using IxbeLix.Common.Xml.Schema;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Utilities.ProtocolBuffers;

namespace IxbeLix.Repository.Infos
{
    internal class DecimalDataTypeInfo : PrimitiveDataTypeInfo, IDecimalDataTypeInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        public override bool IsDecimal
        {
            get { return true; }
        }

        protected override bool TryGetXsdDataType(out XsdDataType xsdDataType)
        {
            xsdDataType = XsdDataType.Decimal;
            return true;
        }

        /// <summary>
        /// Decimal values map to the BYTES scalar kind rather than to a numeric scalar kind.
        /// </summary>
        protected override bool TryGetScalerValueType(out ScalarValueType scalarValueType)
        {
            scalarValueType = ScalarValueType.BYTES;
            return true;
        }

        protected override bool TryGetIxbeLixDataType(out IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType ixbeLixDataType)
        {
            ixbeLixDataType = IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType.NUMBER;
            return true;
        }
    }
}
