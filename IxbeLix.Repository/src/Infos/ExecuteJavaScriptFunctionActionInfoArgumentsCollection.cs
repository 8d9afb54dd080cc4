/*
 * Holds the argument entries of one JavaScript function action and hands out a cached read-only
 * view of them. Any change to the collection marks the parent as having arguments and drops the
 * cached view. The next read of ReadOnly then builds a fresh snapshot from ToReadOnlyList.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
#pragma warning disable CS0618 // obsolete types

namespace IxbeLix.Repository.Infos
{
    internal class ReadOnlyExecuteJavaScriptFunctionActionInfoArgumentsCollection : ReadOnlyInfoCollection<IExecuteJavaScriptFunctionArgumentInfo>, IExecuteJavaScriptFunctionActionInfoArgumentsCollection
    {
        internal ReadOnlyExecuteJavaScriptFunctionActionInfoArgumentsCollection(List<IExecuteJavaScriptFunctionArgumentInfo> inner)
            : base(inner)
        {
        }
    }

    internal class ExecuteJavaScriptFunctionActionInfoArgumentsCollection : InfoCollection<ExecuteJavaScriptFunctionArgumentInfo, IExecuteJavaScriptFunctionArgumentInfo>
    {
        private ReadOnlyExecuteJavaScriptFunctionActionInfoArgumentsCollection _readOnlyCopy;

        public ExecuteJavaScriptFunctionActionInfo ExecuteJavaScriptFunctionActionInfo { get; private set; }

        /// <summary>
        /// Takes the provider the parent holds at construction. The parent creates this collection
        /// in its Initialize.
        /// </summary>
        public ExecuteJavaScriptFunctionActionInfoArgumentsCollection(ExecuteJavaScriptFunctionActionInfo parentInfo)
            : base(parentInfo.Provider)
        {
            ExecuteJavaScriptFunctionActionInfo = parentInfo;
        }

        public ReadOnlyExecuteJavaScriptFunctionActionInfoArgumentsCollection ReadOnly
        {
            get
            {
                // Built lazily and reused until the next change.
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyExecuteJavaScriptFunctionActionInfoArgumentsCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Set on every change, removals included.
            ExecuteJavaScriptFunctionActionInfo.Arguments_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
