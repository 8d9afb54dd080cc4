/*
 * Describes the boolean primitive data type. It reports itself as boolean and supplies one fixed
 * mapping per target: XSD boolean, the BOOL scalar value type and the BOOLEAN saved-state type.
 * Each Try method sets its out value and returns true, so none of these mappings is ever reported
 * as absent.
 */
using System;
using IxbeLix.Common.Xml.Schema;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Utilities.ProtocolBuffers;

namespace IxbeLix.Repository.Infos
{
    internal class BooleanDataTypeInfo : PrimitiveDataTypeInfo, IBooleanDataTypeInfo
    {
        /// <summary>
        /// Initialize and AppendInfoUsages only defer to the base, because a boolean type adds no
        /// state of its own and consumes no other info.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        public override bool IsBoolean
        {
            get { return true; }
        }

        protected override bool TryGetXsdDataType(out XsdDataType xsdDataType)
        {
            xsdDataType = XsdDataType.Boolean;
            return true;
        }

        protected override bool TryGetScalerValueType(out ScalarValueType scalarValueType)
        {
            scalarValueType = ScalarValueType.BOOL;
            return true;
        }

        protected override bool TryGetIxbeLixDataType(out IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType ixbeLixDataType)
        {
            ixbeLixDataType = IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType.BOOLEAN;
            return true;
        }
    }
}
