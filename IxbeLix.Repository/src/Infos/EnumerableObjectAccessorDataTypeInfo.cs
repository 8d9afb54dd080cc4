/*
 * Describes the enumerable object accessor data type, and marks each new instance with the
 * EnumerableObjectAccessor value class.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class EnumerableObjectAccessorDataTypeInfo : DataTypeInfo, IEnumerableObjectAccessorDataTypeInfo, IInitializeNewInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        void IInitializeNewInfo.InitializeNewInfo(IRuleAppInfoProvider ruleAppInfoProvider)
        {
            this.ValueClass = ValueClass.EnumerableObjectAccessor;
        }

        /// <summary>
        /// Accepts assignment only from this same info, so no other data type, collections
        /// included, can be assigned to an enumerable object accessor.
        /// </summary>
        public override bool SupportsAssignmentFrom(DataTypeInfo info)
        {
            return (info == this);
        }
    }
}
