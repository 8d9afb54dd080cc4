/*
 * Keeps the argument value mappings of one ExecuteWebServiceActionInfo, using the parent's
 * Provider. ReadOnly builds a wrapper from ToReadOnlyList() on first read and caches it. Each
 * reported change sets the parent's Arguments_HasMembers and drops the cache.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
	internal class ExecuteWebServiceActionInfoArgumentsCollection : InfoCollection<ValueMappingInfo, IValueMappingInfo>
	{
		readonly ExecuteWebServiceActionInfo _executeWebServiceActionInfo;
		ReadOnlyExecuteWebServiceActionInfoArgumentsCollection _readOnlyCopy;

		public ExecuteWebServiceActionInfoArgumentsCollection(ExecuteWebServiceActionInfo parentInfo) : base(parentInfo.Provider)
		{
			_executeWebServiceActionInfo = parentInfo;
		}

		public ExecuteWebServiceActionInfo ExecuteWebServiceActionInfo { get { return _executeWebServiceActionInfo; } }

		public ReadOnlyExecuteWebServiceActionInfoArgumentsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyExecuteWebServiceActionInfoArgumentsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// The flag is set on every change and never cleared here, so it stays true once any
			// change has been reported.
			_executeWebServiceActionInfo.Arguments_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
