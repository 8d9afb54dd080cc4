/*
 * Binds an argument name to a data state. It keeps both the resolved DataState object and its
 * DataStateId in the property bag. When only the id is present, the state is looked up in the
 * ancestor test suite. Setting a state or a Container points that state's Container at the suite's
 * root data folder. Before a save, the call is forwarded to the mapped state so that it gets
 * registered with the suite.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    public class DataStateMappingDef : IdentifiedDefBase
    {
        /// <summary>
        /// Argument name that marks the default mapping. It is used by the single-argument
        /// constructor and by RootMapping in the mapping collection.
        /// </summary>
        [System.Reflection.Obfuscation]
        internal const string RootMappingName = "-Root-";

        internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
        {
            if (DataState != null)
            {
                DataState.OnBeforeSave(testSuiteDef);
            }
        }

        [XmlIgnore]
        public override IDef Container
        {
            get { return base.Container; }
            // The mapped DataState is re-pointed to the suite's root data folder, not to the given
            // value. Only the mapping's own Container takes the value.
            set
            {
                var def = GetAncestor<TestSuiteDef>();
                if (def != null && DataState != null)
                {
                    DataState.Container = def.RootDataFolder;
                }
                base.Container = value;
            }
        }

        [XmlIgnore]
        public DataStateDef DataState
        {
            get 
            { 
                var retValue = GetValue<DataStateDef>("DataState");
                // When only the id was loaded, for example after deserialization, the state is
                // looked up in the ancestor suite. The result is returned each time but not stored
                // in the bag.
                if (retValue == null && DataStateId != Guid.Empty)
                {
                    retValue = GetAncestor<TestSuiteDef>().GetDataState(DataStateId);
                }
                return retValue;
            }
            set
            {                
                var def = GetAncestor<TestSuiteDef>();
                if (def != null && value != null)
                {
                    value.Container = def.RootDataFolder;
                }
                // The callback runs after the bag update and before the DataState change event. So
                // DataStateId, which raises its own change first, already matches when DataState
                // listeners run. A null state maps to Guid.Empty.
                SetValue("DataState", value, _ =>
                                                  {
                                                    DataStateId = value == null ? Guid.Empty : value.Guid;
                                                  });
            }
        }

        public string ArgumentName
        {
            get { return GetValue<string>("ArgumentName"); }
            set { SetValue("ArgumentName", value); }
        }

        public Guid DataStateId
        {
            get { return GetValue<Guid>("DataStateId"); }
            set { SetValue("DataStateId", value); }
        }

        public DataStateMappingDef()
        {            
        }

        public DataStateMappingDef(DataStateDef dataState)
            : this(RootMappingName, dataState)
        {
        }

        public DataStateMappingDef(string argumentName, DataStateDef dataState)
        {
            ArgumentName = argumentName;
            DataState = dataState;
        }

        internal DataStateMappingDef Clone()
        {
            // The clone shares the same DataState instance rather than copying it.
            return new DataStateMappingDef(ArgumentName, DataState);
        }

        /// <summary>
        /// Only ArgumentName is compared; the mapped state and its id are not part of equivalence.
        /// </summary>
        internal bool IsEquivalentTo(DataStateMappingDef def)
        {
            return ArgumentName == def.ArgumentName;
        }
    }
}
