/*
 * Defines one data override: a type, a target path and, for value assignments, a value, all held
 * in the dynamic property bag. It supplies cloning, field-by-field equivalence and a readable
 * ToString for the two override kinds.
 */
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public sealed class DataStateOverrideDef : IdentifiedDefBase
    {
        /// <summary>
        /// Overrides do nothing before a save; only states and folders register themselves with the
        /// suite.
        /// </summary>
        internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
        {
        }

        public DataOverrideDefType DataOverrideType
        {
            get { return GetValue<DataOverrideDefType>("DataOverrideType"); }
            set { SetValue("DataOverrideType", value); }
        }

        public string TargetPath
        {
            get { return GetValue<string>("TargetPath"); }
            set { SetValue("TargetPath", value); }
        }

        public string Value
        {
            get { return GetValue<string>("Value"); }
            set { SetValue("Value", value); }
        }

        public DataStateOverrideDef()
        {
        }

        internal DataStateOverrideDef Clone()
        {
            return new DataStateOverrideDef
            {
                DataOverrideType = DataOverrideType,
                TargetPath = TargetPath,
                Value = Value
            };
        }

        internal bool IsEquivalentTo(DataStateOverrideDef def)
        {
            return DataOverrideType == def.DataOverrideType &&
                   TargetPath == def.TargetPath &&
                   Value == def.Value;
        }

        public override string ToString()
        {
            // Example: SetValue with path "A.B" and value "5" gives "Set A.B to 5".
            // AddCollectionMember ignores Value.
            switch (DataOverrideType)
            {
                case DataOverrideDefType.SetValue:
                    return string.Format("Set {0} to {1}", TargetPath, Value);
                case DataOverrideDefType.AddCollectionMember:
                    return string.Format("Add member to {0}", TargetPath);
                default:
                    return base.ToString();
            }
        }

        /// <summary>
        /// SetValue is 0, so an override whose type was never set reads as SetValue.
        /// </summary>
        public enum DataOverrideDefType
        {
            SetValue,
            AddCollectionMember
        }
    }
}
