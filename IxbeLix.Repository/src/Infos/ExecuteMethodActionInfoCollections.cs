/*
 * Provides two mutable collections owned by an ExecuteMethodActionInfo, for method arguments and
 * value-refresh evals, plus a read-only counterpart for each. Each mutable collection lazily wraps
 * a snapshot of its contents in a read-only view and discards that view on any change. It also
 * sets a matching flag on its owning action to true.
 */
using System.Collections.Generic;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view over a snapshot of the argument list, returned through the owner's interface.
    /// </summary>
    internal class ReadOnlyExecuteMethodActionInfoArgumentsCollection : ReadOnlyInfoCollection<IExecuteMethodArgumentInfo>, IExecuteMethodActionInfoArgumentsCollection
    {
        internal ReadOnlyExecuteMethodActionInfoArgumentsCollection(List<IExecuteMethodArgumentInfo> inner)
            : base(inner) { }
    }

    internal class ExecuteMethodActionInfoArgumentsCollection : InfoCollection<ExecuteMethodArgumentInfo, IExecuteMethodArgumentInfo>
    {
        public ExecuteMethodActionInfo ExecuteMethodActionInfo { get; private set; }
        #region Read-Only Copies
        private ReadOnlyExecuteMethodActionInfoArgumentsCollection _readOnlyCopy;
        #endregion

        /// <summary>
        /// Reads the parent's Provider, so the parent must be initialized enough to have one.
        /// </summary>
        public ExecuteMethodActionInfoArgumentsCollection(ExecuteMethodActionInfo parentInfo) : base(parentInfo.Provider, null)
        {
            this.ExecuteMethodActionInfo = parentInfo;
        }
        public ReadOnlyExecuteMethodActionInfoArgumentsCollection ReadOnly
        {
            get
            {
                // Rebuilt from a fresh snapshot only on the first access after a change.
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyExecuteMethodActionInfoArgumentsCollection(this.ToReadOnlyList());
            }
                return _readOnlyCopy;
            }
        }
        protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            // Any change, including a removal, sets the owner's flag to true; nothing here resets
            // it.
            this.ExecuteMethodActionInfo.Arguments_HasMembers = true;
            // Clearing the cache makes the next ReadOnly read reflect the change.
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
    }
}

    /// <summary>
    /// Read-only view over a snapshot of the refresh evals.
    /// </summary>
    internal class ReadOnlyExecuteMethodActionInfoValueRefreshEvalInfosCollection : ReadOnlyInfoCollection<IEvalInfo>, IExecuteMethodActionInfoValueRefreshEvalInfosCollection
    {
        internal ReadOnlyExecuteMethodActionInfoValueRefreshEvalInfosCollection(List<IEvalInfo> inner)
            : base(inner) { }
    }

    /// <summary>
    /// Collects the refresh evals appended during the owner's Build through the Add callback.
    /// </summary>
    internal class ExecuteMethodActionInfoValueRefreshEvalInfosCollection : InfoCollection<EvalInfo, IEvalInfo>
    {
        public ExecuteMethodActionInfo ExecuteMethodActionInfo { get; private set; }
        #region Read-Only Copies
        private ReadOnlyExecuteMethodActionInfoValueRefreshEvalInfosCollection _readOnlyCopy;
        #endregion

        public ExecuteMethodActionInfoValueRefreshEvalInfosCollection(ExecuteMethodActionInfo parentInfo) : base(parentInfo.Provider, null)
        {
            this.ExecuteMethodActionInfo = parentInfo;
        }
        public ReadOnlyExecuteMethodActionInfoValueRefreshEvalInfosCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyExecuteMethodActionInfoValueRefreshEvalInfosCollection(this.ToReadOnlyList());
            }
                return _readOnlyCopy;
            }
        }
        protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            // Every Add made during Build sets this flag to true, and the cached view is
            // discarded.
            this.ExecuteMethodActionInfo.ValueRefreshEvalInfos_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
    }
}
}
