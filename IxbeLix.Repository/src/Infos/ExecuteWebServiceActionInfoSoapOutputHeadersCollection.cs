/*
 * Keeps the SOAP output header value mappings of one ExecuteWebServiceActionInfo, on the parent's
 * Provider. ReadOnly returns a cached wrapper over ToReadOnlyList(), built on first read. Each
 * reported change sets SoapOutputHeaders_HasMembers on the parent and nulls the cache.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
	internal class ExecuteWebServiceActionInfoSoapOutputHeadersCollection : InfoCollection<ValueMappingInfo, IValueMappingInfo>
	{
		readonly ExecuteWebServiceActionInfo _executeWebServiceActionInfo;
		ReadOnlyExecuteWebServiceActionInfoSoapOutputHeadersCollection _readOnlyCopy;

		public ExecuteWebServiceActionInfoSoapOutputHeadersCollection(ExecuteWebServiceActionInfo parentInfo) : base(parentInfo.Provider)
		{
			_executeWebServiceActionInfo = parentInfo;
		}

		public ExecuteWebServiceActionInfo ExecuteWebServiceActionInfo { get { return _executeWebServiceActionInfo; } }

		public ReadOnlyExecuteWebServiceActionInfoSoapOutputHeadersCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyExecuteWebServiceActionInfoSoapOutputHeadersCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			_executeWebServiceActionInfo.SoapOutputHeaders_HasMembers = true;
			_readOnlyCopy = null;
			// The flag and the cache are updated before the base handler runs, so the parent
			// already shows members by then.
			base._onCollectionChanged(e);
		}
	}
}
