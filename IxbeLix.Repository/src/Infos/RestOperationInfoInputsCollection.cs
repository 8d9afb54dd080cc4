/*
 * Holds a REST operation's inputs and hands out a read-only view built lazily from ToReadOnlyList.
 * On any collection change the cached view is dropped, so the next ReadOnly read rebuilds it, and
 * the owning operation's Inputs_HasMembers flag is set. The constructor reads the parent's
 * Provider, so that must already be assigned.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
	class ReadOnlyRestOperationInfoInputsCollection : ReadOnlyInfoCollection<IRestOperationInputInfo>, IRestOperationInfoInputsCollection
	{
		internal ReadOnlyRestOperationInfoInputsCollection(System.Collections.Generic.List<IRestOperationInputInfo> inner) : base(inner) { }
	}

	class RestOperationInfoInputsCollection : InfoCollection<RestOperationInputInfo, IRestOperationInputInfo>
	{
		private ReadOnlyRestOperationInfoInputsCollection _readOnlyCopy;

		public RestOperationInfoInputsCollection(RestOperationInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			RestOperationInfo = parentInfo;
		}

		public RestOperationInfo RestOperationInfo { get; private set; }

		public ReadOnlyRestOperationInfoInputsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyRestOperationInfoInputsCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			RestOperationInfo.Inputs_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
