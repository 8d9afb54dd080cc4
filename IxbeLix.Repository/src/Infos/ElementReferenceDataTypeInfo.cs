/*
 * Describes the element-reference primitive data type; beyond the base behaviour it only reports
 * IsElementReference as true, and it overrides no XSD, scalar or saved-state mapping.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class ElementReferenceDataTypeInfo : PrimitiveDataTypeInfo, IElementReferenceDataTypeInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        public override bool IsElementReference
        {
            get { return true; }
        }
    }
}
