/*
 * Models a field's binding to a value list, plus a collection of pass-through parameters that
 * belongs to it and keeps track of its own changes. The parent gets its provider through
 * SetInfoProvider, which then runs Initialize to create the parameter collection. That collection
 * reads the parent's provider. The interface view returns a cached read-only wrapper, and any
 * change to the collection drops that wrapper and sets the parent's HasMembers flag. Derived
 * flags, such as RequiresStateToResolve, combine the value list's needs with whether any
 * parameters are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Built-type from XML: FieldValueListInfo
    /// </summary>
    internal
    class ReadOnlyFieldValueListInfoPassThroughParametersCollection
        : ReadOnlyInfoCollection<IFieldValueListParameterInfo>
        , IFieldValueListInfoPassThroughParametersCollection
    {
        /// <summary>
        /// Wraps the given list as it is; callers pass a snapshot taken from the mutable
        /// collection.
        /// </summary>
        internal
        ReadOnlyFieldValueListInfoPassThroughParametersCollection(List<IFieldValueListParameterInfo> inner) : base(inner)
        {
        }
    }
    /// <summary>
    /// Built-type from XML: FieldValueListInfoPassThroughParametersCollection
    /// </summary>
    internal
    class FieldValueListInfoPassThroughParametersCollection
        : InfoCollection<FieldValueListParameterInfo, IFieldValueListParameterInfo>
    {
        #region Custom auto implementation

        #region Initialization (on load or deserialize)

        /// <summary>
        /// Cached read-only wrapper, built lazily by ReadOnly and reset to null by every collection
        /// change.
        /// </summary>
        private
        ReadOnlyFieldValueListInfoPassThroughParametersCollection
        _readOnlyCopy = null;

        protected override 
        void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            // Every change notification sets the parent's flag to true, whatever kind of change it
            // was.
            FieldValueListInfo.PassThroughParameters_HasMembers = true;
            // Drops the cached wrapper so the next ReadOnly read takes a fresh snapshot that
            // includes this change.
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
        #endregion
        #endregion

        #region Generated properties

        #region Business Properties

        #region Parent Info

        /// <automatic />
        public
        FieldValueListInfo
        FieldValueListInfo
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Reads the parent's Provider, so the parent must already have its provider set;
        /// Initialize builds this collection only after SetInfoProvider has assigned it.
        /// </summary>
        public
        FieldValueListInfoPassThroughParametersCollection(FieldValueListInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            FieldValueListInfo = parentInfo;
        }

        #region Data access (Service Calls)

        public new
        ReadOnlyFieldValueListInfoPassThroughParametersCollection
        ReadOnly
        {
            get
            {
                // Builds the wrapper on first use and returns that same instance until a change
                // clears it. For example, two reads with no change in between give one object, and
                // adding a parameter makes the next read build a new one.
                return _readOnlyCopy ?? (_readOnlyCopy = new ReadOnlyFieldValueListInfoPassThroughParametersCollection(this.ToReadOnlyList()));
            }
        }

        #endregion
        #endregion

        #endregion
    }

    /// <summary>
    /// Built-type from XML: FieldValueListInfo
    /// </summary>
    internal
    partial
    class FieldValueListInfo
        : IRequiresInfoProvider
        , IFieldValueListInfo
        , IDefInfo
    {
        #region Custom auto implementation

        #region Initialization (on load or deserialize)

        protected
        IRuleAppInfoProvider
        _provider;

        protected virtual
        void Initialize()
        {

            // Replaces any existing collection, so calling SetInfoProvider a second time starts
            // with an empty parameter collection.
            _passThroughParameters = new FieldValueListInfoPassThroughParametersCollection(this);
        }

        #endregion

        #region AppendInfoUsages

        /// <summary>
        /// Generates the usage information that is output when running with -r dependency reporting.
        /// </summary>
        /// <param name="infoUsageTable"></param>
        public virtual
        void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            // Records for dependency reporting that this info consumes the value list it points
            // to.
            infoUsageTable.AddUsage
            (
                this
                , InfoUsageType.Consumes
                , ValueList
            );
        }

        #endregion

        #region IRequiresInfoProvider Implementation

        void
        IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            // Must be assigned before Initialize, because the collection's constructor reads
            // Provider.
            this._provider = provider;

            this.Initialize();
        }

        /// <automatic />
        public
        IRuleAppInfoProvider
        Provider
        {
            get
            {
                return _provider;
            }
        }
        #endregion

        #region InfoId (container surrogate key)

        /// <automatic />
        public
        int
        InfoId
        {
            get;
            set;
        }

        #endregion

        #region Interface implementations

        #region IFieldValueListInfo Implementation

        ISourceDefInfo
        IFieldValueListInfo.SourceDefInfo
        {
            get
            {
                return SourceDefInfo;
            }
        }

        /// <automatic />
        IValueListInfo
        IFieldValueListInfo.ValueList
        {
            get
            {
                return ValueList;
            }
        }

        /// <automatic />
        IFieldValueListInfoPassThroughParametersCollection
        IFieldValueListInfo.PassThroughParameters
        {
            get
            {
                // Interface consumers get the cached read-only view, not the mutable collection.
                return PassThroughParameters.ReadOnly;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// The unique Identifier for this Info's Definition.
        /// </summary>
        public
        Guid
        SourceDefGuid
        {
            get
            {
                // Passes on the definition's GUID when there is one; with no SourceDefInfo the
                // result is Guid.Empty.
                if (SourceDefInfo != null) return SourceDefInfo.SourceDefGuid;

                return Guid.Empty;
            }
        }

        void
        IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
        {
            SourceDefInfo = sourceDefInfo;
        }
        #endregion

        #region Generated properties

        #region Business Properties

        #region SourceDefInfo

        /// <automatic />
        public
        SourceDefInfo
        SourceDefInfo
        {
            get;
            set;
        }

        #endregion

        #region ValueList

        /// <automatic />
        public
        ValueListInfo
        ValueList
        {
            get;
            set;
        }

        #endregion

        #region PassThroughParameters

        /// <summary>
        /// Null until SetInfoProvider runs Initialize.
        /// </summary>
        private
        FieldValueListInfoPassThroughParametersCollection
        _passThroughParameters;   // Note: set during Initialize()

        /// <automatic />
        public
        FieldValueListInfoPassThroughParametersCollection
        PassThroughParameters
        {
            get
            {
                return _passThroughParameters;

            }
        }

        #endregion

        #region PassThroughParameters_HasMembers

        /// <automatic />
        public
        bool
        PassThroughParameters_HasMembers
        {
            get;
            set;
        }

        #endregion

        #region Derived Properties

        #region (ToString())

        /// <automatic />
        public override
        string
        ToString()
        {
            // Assumes ValueList is set. The result is the value list's name followed by the
            // runtime type name in parentheses, for example "Rates (FieldValueListInfo)".
            return string.Format("{0} ({1})", this.ValueList.Name, this.GetType().Name);
        }

        #endregion

        #region HasPassThroughParameters

        /// <automatic />
        public
        bool
        HasPassThroughParameters
        {
            get
            {
                // The null check covers the time before Initialize has created the collection; in
                // that case the result is false.
                return
                    PassThroughParameters != null
                    && PassThroughParameters.Count > 0;
            }
        }

        #endregion

        #region RequiresVersionDatesToResolve

        /// <automatic />
        public
        bool
        RequiresVersionDatesToResolve
        {
            get
            {
                return this.ValueList.RequiresVersionDatesToResolve;
            }
        }

        #endregion

        #region RequiresStateToResolve

        /// <automatic />
        public
        bool
        RequiresStateToResolve
        {
            get
            {
                // True when the value list needs version dates or at least one pass-through
                // parameter exists. For example, a value list without version dates plus one
                // parameter gives true, and no parameters plus no date needs gives false.
                return this.RequiresVersionDatesToResolve || this.HasPassThroughParameters;
            }
        }

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
