/*
 * Keeps an ordered list of data overrides. Each override either assigns a value at a target path
 * or adds a collection member there. The AddSetValue and AddCollectionMember helpers build the
 * override and add it through the observable collection, so the normal add handling runs. Clone
 * and IsEquivalentTo give a deep copy and an order-sensitive comparison.
 */
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    [DebuggerDisplay("{GetType().Name}: Count = {Count}")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public sealed class DataOverrideDefCollection : DefCollectionBase<DataStateOverrideDef>
    {
        protected override DataStateOverrideDef GetNullReturnValue()
        {
            return null;
        }

        /// <summary>
        /// Each override is copied with its own Clone. The copies go in through Items, which skips
        /// the collection-changed handling, so the copies get no Parent or event hookup from this
        /// step.
        /// </summary>
        internal DataOverrideDefCollection Clone()
        {
            DataOverrideDefCollection clone = new DataOverrideDefCollection();

            foreach (DataStateOverrideDef overrideDef in Items)
            {
                clone.Items.Add(overrideDef.Clone());
            }
            return clone;
        }

        /// <summary>
        /// Equivalence is positional: the same overrides in a different order compare as different.
        /// Collections of unequal size fail at once without comparing members.
        /// </summary>
        internal bool IsEquivalentTo(DataOverrideDefCollection def)
        {
            if (Items.Count == def.Items.Count)
            {
                DataStateOverrideDef[] members = Items.ToArray();

                int length = Items.Count;
                DataStateOverrideDef[] otherMembers = def.Items.ToArray();

                for (int i = 0; i < length; i++)
                {
                    if (!members[i].IsEquivalentTo(otherMembers[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The number is stored in text form, for example 42 becomes "42", through the string
        /// overload.
        /// </summary>
        public void AddSetValue(string path, int value)
        {
            AddSetValue(path, value.ToString());
        }

        public void AddSetValue(string path, string value)
        {
            var overrideDef = new DataStateOverrideDef();
            overrideDef.DataOverrideType = DataStateOverrideDef.DataOverrideDefType.SetValue;
            overrideDef.TargetPath = path;
            overrideDef.Value = value;
            Add(overrideDef);
        }

        public void AddCollectionMember(string path)
        {
            var overrideDef = new DataStateOverrideDef();
            overrideDef.DataOverrideType = DataStateOverrideDef.DataOverrideDefType.AddCollectionMember;
            overrideDef.TargetPath = path;
            Add(overrideDef);
        }
    }
}
