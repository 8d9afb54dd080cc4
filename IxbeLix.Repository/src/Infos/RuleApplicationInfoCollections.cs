/*
 * For each kind of child item a rule application info holds (data types, CLR types, UDF libraries,
 * categories, data infos, external assemblies, build errors, build warnings and schema end point
 * XML infos), this code defines a mutable collection bound to a parent RuleApplicationInfo, and
 * for most of them a matching read-only wrapper. Each mutable collection takes its provider from
 * the parent when it is built. It creates its read-only wrapper lazily from a ToReadOnlyList()
 * snapshot and caches it. When any change is reported through _onCollectionChanged, it sets the
 * parent's matching _HasMembers flag to true and drops that cached wrapper, so the next ReadOnly
 * read rebuilds it. The data types collection also caches filtered container lists, and the data
 * infos collection links each added item back to the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Mutable data types collection, which also serves cached views of its ContainerInfo items.
    /// </summary>
    internal class RuleApplicationInfoDataTypesCollection : InfoCollection<DataTypeInfo, IDataTypeInfo>
    {
        /// <summary>
        /// Cached read-only wrapper; null means the next ReadOnly read must rebuild it.
        /// </summary>
        private ReadOnlyRuleApplicationInfoDataTypesCollection _readOnlyCopy;

        public RuleApplicationInfo RuleApplicationInfo { get; private set; }

        /// <summary>
        /// parentInfo must not be null, because its Provider is read for the base constructor
        /// before the property is assigned.
        /// </summary>
        public RuleApplicationInfoDataTypesCollection(RuleApplicationInfo parentInfo)
            : base(parentInfo.Provider)
        {
            RuleApplicationInfo = parentInfo;
        }

        /// <summary>
        /// The first read after construction or after any change builds a wrapper from a fresh
        /// snapshot; later reads return that same instance until the next change.
        /// </summary>
        public ReadOnlyRuleApplicationInfoDataTypesCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyRuleApplicationInfoDataTypesCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Any change kind, adds and removals alike, sets the parent flag to true. Clearing the
        /// cache here is what stops ReadOnly from handing out a snapshot taken before the change.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            RuleApplicationInfo.DataTypes_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

        private List<ContainerInfo> _containers;
        /// <summary>
        /// Keeps only the items that are ContainerInfo; OfType skips nulls and other DataTypeInfo
        /// subtypes. Callers get the cached List itself, so editing it changes the cached view but
        /// not the collection.
        /// </summary>
        public List<ContainerInfo> Containers => _containers ?? (_containers = this.OfType<ContainerInfo>().ToList());

        /// <summary>
        /// Looks up by InfoId, not by position: this[5] scans in order and returns the first item
        /// whose InfoId is 5, or null if there is none.
        /// </summary>
        public DataTypeInfo this[int infoId] =>
            this.FirstOrDefault(info => info.InfoId == infoId);

        private List<ContainerInfo> _entities;
        /// <summary>
        /// Built from Containers, so reading it first also fills the _containers cache.
        /// </summary>
        public List<ContainerInfo> Entities => _entities ?? (_entities = Containers.Where(info => info.IsAuthoredEntity).ToList());

        private List<ContainerInfo> _independentRuleSets;
        /// <summary>
        /// Filters the cached Containers list on IsIndependentRuleSet and is cached until the next
        /// change.
        /// </summary>
        public List<ContainerInfo> IndependentRuleSets => _independentRuleSets ?? (_independentRuleSets = Containers.Where(containerInfo => containerInfo.IsIndependentRuleSet).ToList());

        private List<ContainerInfo> _decisions;
        /// <summary>
        /// Filters the cached Containers list on IsDecision and is cached until the next change.
        /// </summary>
        public List<ContainerInfo> Decisions => _decisions ?? (_decisions = Containers.Where(containerInfo => containerInfo.IsDecision).ToList());

        /// <summary>
        /// All four caches are cleared together. Entities, IndependentRuleSets and Decisions are
        /// derived from Containers, so leaving any one set would hand out items from before the
        /// change.
        /// </summary>
        protected override void OnCollectionChanged(CollectionChangeEventArgs e)
        {
            base.OnCollectionChanged(e);
            _containers =  null;
            _entities = null;
            _independentRuleSets = null;
            _decisions = null;
        }
    }

    /// <summary>
    /// Read-only view over the list it is given, returned by the CLR types collection's ReadOnly
    /// property.
    /// </summary>
    internal class ReadOnlyRuleApplicationInfoCLRTypesCollection : ReadOnlyInfoCollection<ICLRTypeInfo>, IRuleApplicationInfoCLRTypesCollection
    {
        internal ReadOnlyRuleApplicationInfoCLRTypesCollection(List<ICLRTypeInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Mutable CLR types collection; it follows the same cache and parent-flag pattern as the data
    /// types collection, without filtered views.
    /// </summary>
    internal class RuleApplicationInfoCLRTypesCollection : InfoCollection<CLRTypeInfo, ICLRTypeInfo>
    {
        private ReadOnlyRuleApplicationInfoCLRTypesCollection _readOnlyCopy;

        public RuleApplicationInfo RuleApplicationInfo { get; private set; }

        public RuleApplicationInfoCLRTypesCollection(RuleApplicationInfo parentInfo)
            : base(parentInfo.Provider)
        {
            RuleApplicationInfo = parentInfo;
        }

        public ReadOnlyRuleApplicationInfoCLRTypesCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyRuleApplicationInfoCLRTypesCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Sets CLRTypes_HasMembers on any change and invalidates the cached wrapper.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            RuleApplicationInfo.CLRTypes_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

    }

    /// <summary>
    /// Read-only view over a UDF library list snapshot.
    /// </summary>
    internal class ReadOnlyRuleApplicationInfoUdfLibrariesCollection : ReadOnlyInfoCollection<IUdfLibraryInfo>, IRuleApplicationInfoUdfLibrariesCollection
    {
        internal ReadOnlyRuleApplicationInfoUdfLibrariesCollection(List<IUdfLibraryInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Mutable UDF libraries collection tied to its parent rule application info.
    /// </summary>
    internal class RuleApplicationInfoUdfLibrariesCollection : InfoCollection<UdfLibraryInfo, IUdfLibraryInfo>
    {
        private ReadOnlyRuleApplicationInfoUdfLibrariesCollection _readOnlyCopy;

        public RuleApplicationInfo RuleApplicationInfo { get; private set; }

        public RuleApplicationInfoUdfLibrariesCollection(RuleApplicationInfo parentInfo)
            : base(parentInfo.Provider)
        {
            RuleApplicationInfo = parentInfo;
        }

        public ReadOnlyRuleApplicationInfoUdfLibrariesCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyRuleApplicationInfoUdfLibrariesCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Marks the parent as having UDF libraries and drops the stale read-only snapshot.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            RuleApplicationInfo.UdfLibraries_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

    }

    /// <summary>
    /// Read-only view over a category list snapshot.
    /// </summary>
    internal class ReadOnlyRuleApplicationInfoCategoriesCollection : ReadOnlyInfoCollection<ICategoryInfo>, IRuleApplicationInfoCategoriesCollection
    {
        internal ReadOnlyRuleApplicationInfoCategoriesCollection(List<ICategoryInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Mutable categories collection tied to its parent rule application info.
    /// </summary>
    internal class RuleApplicationInfoCategoriesCollection : InfoCollection<CategoryInfo, ICategoryInfo>
    {
        private ReadOnlyRuleApplicationInfoCategoriesCollection _readOnlyCopy;

        public RuleApplicationInfo RuleApplicationInfo { get; private set; }

        public RuleApplicationInfoCategoriesCollection(RuleApplicationInfo parentInfo)
            : base(parentInfo.Provider)
        {
            RuleApplicationInfo = parentInfo;
        }

        public ReadOnlyRuleApplicationInfoCategoriesCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyRuleApplicationInfoCategoriesCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Marks the parent as having categories and drops the stale read-only snapshot.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            RuleApplicationInfo.Categories_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }

    /// <summary>
    /// Read-only data infos view that adds lookup by name.
    /// </summary>
    internal class ReadOnlyRuleApplicationInfoDataInfosCollection : ReadOnlyInfoCollection<IDataInfo>, IRuleApplicationInfoDataInfosCollection
    {
        internal ReadOnlyRuleApplicationInfoDataInfosCollection(List<IDataInfo> inner)
            : base(inner)
        {
        }

        /// <summary>
        /// Ordinal, case-insensitive match: "Total" finds an item named "TOTAL". The first match in
        /// list order wins, and the result is null when nothing matches. A null name matches the
        /// first item whose Name is null.
        /// </summary>
        public IDataInfo this[string name] =>
            this.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Mutable data infos collection that links each added DataInfo to the parent rule application
    /// info.
    /// </summary>
    internal class RuleApplicationInfoDataInfosCollection : InfoCollection<DataInfo, IDataInfo>
    {
        private ReadOnlyRuleApplicationInfoDataInfosCollection _readOnlyCopy;

        public RuleApplicationInfo RuleApplicationInfo { get; private set; }

        public RuleApplicationInfoDataInfosCollection(RuleApplicationInfo parentInfo)
            : base(parentInfo.Provider)
        {
            RuleApplicationInfo = parentInfo;
        }

        public ReadOnlyRuleApplicationInfoDataInfosCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyRuleApplicationInfoDataInfosCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Marks the parent as having data infos and drops the stale read-only snapshot.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            RuleApplicationInfo.DataInfos_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

        /// <summary>
        /// Same case-insensitive first-match lookup as the read-only view, but it returns the
        /// concrete DataInfo.
        /// </summary>
        public DataInfo this[string name] =>
            this.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Only non-null adds are handled here; the element is cast to DataInfo, so a different
        /// element type throws InvalidCastException. ParentRuleApp is set before the base handler
        /// runs, and a removal leaves ParentRuleApp as it was.
        /// </summary>
        protected override void OnCollectionChanged(CollectionChangeEventArgs e)
        {
            if (e.Action == CollectionChangeAction.Add && e.Element != null)
                ((DataInfo) e.Element).ParentRuleApp = RuleApplicationInfo;
            base.OnCollectionChanged(e);
        }
    }

    /// <summary>
    /// Read-only view over an external assembly list snapshot.
    /// </summary>
    internal class ReadOnlyRuleApplicationInfoExternalAssembliesCollection : ReadOnlyInfoCollection<IExternalAssemblyInfo>, IRuleApplicationInfoExternalAssembliesCollection
    {
        internal ReadOnlyRuleApplicationInfoExternalAssembliesCollection(List<IExternalAssemblyInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Mutable external assemblies collection tied to its parent rule application info.
    /// </summary>
    internal class RuleApplicationInfoExternalAssembliesCollection : InfoCollection<ExternalAssemblyInfo, IExternalAssemblyInfo>
    {
        private ReadOnlyRuleApplicationInfoExternalAssembliesCollection _readOnlyCopy;

        public RuleApplicationInfo RuleApplicationInfo { get; private set; }

        public RuleApplicationInfoExternalAssembliesCollection(RuleApplicationInfo parentInfo)
            : base(parentInfo.Provider)
        {
            RuleApplicationInfo = parentInfo;
        }

        public ReadOnlyRuleApplicationInfoExternalAssembliesCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyRuleApplicationInfoExternalAssembliesCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Marks the parent as having external assemblies and drops the stale read-only snapshot.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            RuleApplicationInfo.ExternalAssemblies_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

    }

    /// <summary>
    /// Read-only view over a build error list snapshot.
    /// </summary>
    internal class ReadOnlyRuleApplicationInfoErrorsCollection : ReadOnlyInfoCollection<IBuildErrorInfo>, IRuleApplicationInfoErrorsCollection
    {
        internal ReadOnlyRuleApplicationInfoErrorsCollection(List<IBuildErrorInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Holds the same BuildErrorInfo item type as the warnings collection; the two differ only in
    /// which parent flag they set and which wrapper type they return.
    /// </summary>
    internal class RuleApplicationInfoErrorsCollection : InfoCollection<BuildErrorInfo, IBuildErrorInfo>
    {
        private ReadOnlyRuleApplicationInfoErrorsCollection _readOnlyCopy;

        public RuleApplicationInfo RuleApplicationInfo { get; private set; }

        public RuleApplicationInfoErrorsCollection(RuleApplicationInfo parentInfo)
            : base(parentInfo.Provider)
        {
            RuleApplicationInfo = parentInfo;
        }

        public ReadOnlyRuleApplicationInfoErrorsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyRuleApplicationInfoErrorsCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Sets Errors_HasMembers on any change and invalidates the cached wrapper.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            RuleApplicationInfo.Errors_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

    }

    /// <summary>
    /// Read-only view over a build warning list snapshot; its items have the same type as the
    /// errors view.
    /// </summary>
    internal class ReadOnlyRuleApplicationInfoWarningsCollection : ReadOnlyInfoCollection<IBuildErrorInfo>, IRuleApplicationInfoWarningsCollection
    {
        internal ReadOnlyRuleApplicationInfoWarningsCollection(List<IBuildErrorInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Mutable warnings collection tied to its parent rule application info.
    /// </summary>
    internal class RuleApplicationInfoWarningsCollection : InfoCollection<BuildErrorInfo, IBuildErrorInfo>
    {
        private ReadOnlyRuleApplicationInfoWarningsCollection _readOnlyCopy;

        public RuleApplicationInfo RuleApplicationInfo { get; private set; }

        public RuleApplicationInfoWarningsCollection(RuleApplicationInfo parentInfo)
            : base(parentInfo.Provider)
        {
            RuleApplicationInfo = parentInfo;
        }

        public ReadOnlyRuleApplicationInfoWarningsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyRuleApplicationInfoWarningsCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Sets Warnings_HasMembers on any change and invalidates the cached wrapper.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            RuleApplicationInfo.Warnings_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }

    /// <summary>
    /// Read-only view over a schema end point XML info list snapshot.
    /// </summary>
    internal class ReadOnlyRuleApplicationInfoSchemaEndPointXmlInfosCollection : ReadOnlyInfoCollection<ISchemaEndPointXmlInfo>, IRuleApplicationInfoSchemaEndPointXmlInfosCollection
    {
        internal ReadOnlyRuleApplicationInfoSchemaEndPointXmlInfosCollection(List<ISchemaEndPointXmlInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Mutable schema end point XML infos collection tied to its parent rule application info.
    /// </summary>
    internal class RuleApplicationInfoSchemaEndPointXmlInfosCollection : InfoCollection<SchemaEndPointXmlInfo, ISchemaEndPointXmlInfo>
    {
        private ReadOnlyRuleApplicationInfoSchemaEndPointXmlInfosCollection _readOnlyCopy;

        public RuleApplicationInfo RuleApplicationInfo { get; private set; }

        public RuleApplicationInfoSchemaEndPointXmlInfosCollection(RuleApplicationInfo parentInfo)
            : base(parentInfo.Provider)
        {
            RuleApplicationInfo = parentInfo;
        }

        public ReadOnlyRuleApplicationInfoSchemaEndPointXmlInfosCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyRuleApplicationInfoSchemaEndPointXmlInfosCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Sets SchemaEndPointXmlInfos_HasMembers on any change and invalidates the cached wrapper.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            RuleApplicationInfo.SchemaEndPointXmlInfos_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
