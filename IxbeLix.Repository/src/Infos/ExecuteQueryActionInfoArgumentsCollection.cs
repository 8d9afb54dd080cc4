/*
 * Keeps the argument infos of one ExecuteQueryActionInfo and hands out a cached read-only view of
 * them. The view is built lazily on the first ReadOnly read and discarded on every collection
 * change, so the next read rebuilds it.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Infos {
	using System.ComponentModel;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Infos.Loaders;


	internal class ExecuteQueryActionInfoArgumentsCollection: InfoCollection<ExecuteQueryArgumentInfo, IExecuteQueryArgumentInfo>
    {
        private ReadOnlyExecuteQueryActionInfoArgumentsCollection _readOnlyCopy;
        
        public ExecuteQueryActionInfo ExecuteQueryActionInfo { get; private set; }

        public ExecuteQueryActionInfoArgumentsCollection(ExecuteQueryActionInfo parentInfo)
            : base(parentInfo.Provider) {
            this.ExecuteQueryActionInfo = parentInfo;
		}

        public ReadOnlyExecuteQueryActionInfoArgumentsCollection ReadOnly {
            get {
                if (_readOnlyCopy == null) {
                    _readOnlyCopy = new ReadOnlyExecuteQueryActionInfoArgumentsCollection(this.ToReadOnlyList());
                }

                return _readOnlyCopy;
            }
        }

        /// <summary>
		/// Raises the Collection Changed Event
		/// </summary>
		/// <param name="e">Arguments to be passed to event</param>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e) {
            // Set on any change, removals included; nothing here sets it back to false.
            this.ExecuteQueryActionInfo.Arguments_HasMembers = true;
            // Dropping the cached view makes the next ReadOnly read rebuild it from the current
            // members.
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
	}
}
