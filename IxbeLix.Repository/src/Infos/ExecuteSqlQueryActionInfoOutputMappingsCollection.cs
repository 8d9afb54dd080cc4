using System.Collections.Generic;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    //readonly collections
    internal class ReadOnlyExecuteSqlQueryActionInfoOutputMappingsCollection
            : ReadOnlyInfoCollection<IValueMappingInfo>, IExecuteSqlQueryActionInfoOutputMappingsCollection
    {
        /// <summary>
        /// Read-only view of a SQL query action's output mappings, returned through its interface.
        /// </summary>
        internal ReadOnlyExecuteSqlQueryActionInfoOutputMappingsCollection(List<IValueMappingInfo> inner)
                : base(inner) { }
    }

    //writable collections
    internal class ExecuteSqlQueryActionInfoOutputMappingsCollection : InfoCollection<ValueMappingInfo, IValueMappingInfo>
    {
        /// <summary>
        /// Cached view, built on first read and discarded whenever the mappings change.
        /// </summary>
        private ReadOnlyExecuteSqlQueryActionInfoOutputMappingsCollection _readOnlyCopy;
        public ExecuteSqlQueryActionInfo ExecuteSqlQueryActionInfo { get; private set; }
        public ExecuteSqlQueryActionInfoOutputMappingsCollection(ExecuteSqlQueryActionInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            ExecuteSqlQueryActionInfo = parentInfo;
        }

        public ReadOnlyExecuteSqlQueryActionInfoOutputMappingsCollection ReadOnly
        {
            get
            {
                if (this._readOnlyCopy == null)
                {
                    this._readOnlyCopy = new ReadOnlyExecuteSqlQueryActionInfoOutputMappingsCollection(this.ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Any change marks the parent as having output mappings and clears the cached view before
        /// listeners run; the flag is never reset.
        /// </summary>
        protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            ExecuteSqlQueryActionInfo.OutputMappings_HasMembers = true;
            this._readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
