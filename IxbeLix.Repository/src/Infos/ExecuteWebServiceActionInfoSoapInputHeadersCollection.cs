/*
 * Keeps the SOAP input header value mappings of one ExecuteWebServiceActionInfo, on the parent's
 * Provider. ReadOnly lazily builds and caches a wrapper over ToReadOnlyList(). Every reported
 * change marks SoapInputHeaders_HasMembers on the parent and discards the cache.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
	internal class ExecuteWebServiceActionInfoSoapInputHeadersCollection : InfoCollection<ValueMappingInfo, IValueMappingInfo>
	{
		readonly ExecuteWebServiceActionInfo _executeWebServiceActionInfo;
		ReadOnlyExecuteWebServiceActionInfoSoapInputHeadersCollection _readOnlyCopy;

		public ExecuteWebServiceActionInfoSoapInputHeadersCollection(ExecuteWebServiceActionInfo parentInfo) : base(parentInfo.Provider)
		{
			_executeWebServiceActionInfo = parentInfo;
		}

		public ExecuteWebServiceActionInfo ExecuteWebServiceActionInfo { get { return _executeWebServiceActionInfo; } }

		public ReadOnlyExecuteWebServiceActionInfoSoapInputHeadersCollection ReadOnly
		{
			get
			{
				// Null means no wrapper has been built yet, or the collection has changed since
				// the last one; the rebuild then reflects the current items.
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyExecuteWebServiceActionInfoSoapInputHeadersCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			_executeWebServiceActionInfo.SoapInputHeaders_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
