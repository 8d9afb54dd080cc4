/*
 * Gives definitions a Guid identity that is generated on first read and then kept stable. Lookups,
 * duplicate checks and the suite's registration steps compare definitions by this Guid. The id
 * lives in a plain field rather than in the property bag.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    [XmlInclude(typeof(AssertionDef))]
    [XmlInclude(typeof(DataStateOverrideDef))]
    [XmlInclude(typeof(DataStateMappingDef))]
    [XmlInclude(typeof(DataStateDef))]
    [XmlInclude(typeof(FolderDef))]
    [XmlInclude(typeof(ReferenceToDef))]
    [XmlInclude(typeof(TestContextDef))]
    [XmlInclude(typeof(TestDef))]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public abstract class IdentifiedDefBase : DynamicDefBase
    {
        private Guid _id;

        protected void EnsureDefId()
        {
            if (_id != Guid.Empty) return;
            Guid = Guid.NewGuid();
        }

        /// <summary>
        /// Serialization reads this getter too, so a saved definition always gets an id. Assigning
        /// Guid.Empty makes the next read generate a fresh id. Change events fire only when the
        /// value actually differs.
        /// </summary>
        public Guid Guid
        {
            get
            {
                EnsureDefId();
                return _id;
            }
            set
            {
                if (_id == value) return;
                _id = value;
                OnPropertyChanged("Guid");
            }
        }
    }
}
