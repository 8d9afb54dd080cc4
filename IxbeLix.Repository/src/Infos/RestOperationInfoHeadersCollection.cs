/*
 * Holds a REST operation's headers and hands out a cached read-only view built from
 * ToReadOnlyList. Every collection change drops that cache, so the next ReadOnly read rebuilds it,
 * and sets the owning operation's Headers_HasMembers flag. The provider comes from the parent, so
 * the parent's Provider must be set before construction.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
	class ReadOnlyRestOperationInfoHeadersCollection : ReadOnlyInfoCollection<IRestOperationHeaderInfo>, IRestOperationInfoHeadersCollection
	{
		internal ReadOnlyRestOperationInfoHeadersCollection(System.Collections.Generic.List<IRestOperationHeaderInfo> inner) : base(inner) { }
	}

	class RestOperationInfoHeadersCollection : InfoCollection<RestOperationHeaderInfo, IRestOperationHeaderInfo>
	{
		private ReadOnlyRestOperationInfoHeadersCollection _readOnlyCopy;

		public RestOperationInfoHeadersCollection(RestOperationInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			RestOperationInfo = parentInfo;
		}

		public RestOperationInfo RestOperationInfo { get; private set; }

		public ReadOnlyRestOperationInfoHeadersCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyRestOperationInfoHeadersCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			RestOperationInfo.Headers_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
