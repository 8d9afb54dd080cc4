/*
 * Describes the GUID primitive data type; beyond the base behaviour it only reports IsGuid as
 * true, and it overrides no XSD, scalar or saved-state mapping.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class GuidDataTypeInfo : PrimitiveDataTypeInfo, IGuidDataTypeInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        public override bool IsGuid
        {
            get { return true; }
        }
    }
}
