/*
 * Keeps the result value mappings of one ExecuteWebServiceActionInfo, built on the parent's
 * Provider. ReadOnly creates a read-only wrapper from ToReadOnlyList() on first access and reuses
 * it until a change. Each change sets the parent's ResultMappings_HasMembers and clears the cached
 * wrapper.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
	internal class ExecuteWebServiceActionInfoResultMappingsCollection : InfoCollection<ValueMappingInfo, IValueMappingInfo>
	{
		readonly ExecuteWebServiceActionInfo _executeWebServiceActionInfo;
		ReadOnlyExecuteWebServiceActionInfoResultMappingsCollection _readOnlyCopy;

		public ExecuteWebServiceActionInfoResultMappingsCollection(ExecuteWebServiceActionInfo parentInfo) : base(parentInfo.Provider)
		{
			_executeWebServiceActionInfo = parentInfo;
		}

		public ExecuteWebServiceActionInfo ExecuteWebServiceActionInfo { get { return _executeWebServiceActionInfo; } }

		public ReadOnlyExecuteWebServiceActionInfoResultMappingsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyExecuteWebServiceActionInfoResultMappingsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			_executeWebServiceActionInfo.ResultMappings_HasMembers = true;
			// Without this reset, ReadOnly would keep returning a wrapper built before the change.
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
