/*
 * Holds a web service's operations and hands out a read-only view that is built on first request
 * and reused until the next change. On a change, the handler discards the view and flags the
 * parent as having operations.
 */
using System.ComponentModel;
using System.Collections.Generic;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyWebServiceInfoOperationsCollection : ReadOnlyInfoCollection<IWebServiceOperationInfo>, IWebServiceInfoOperationsCollection
	{
		internal ReadOnlyWebServiceInfoOperationsCollection(List<IWebServiceOperationInfo> inner) : base(inner) { }
	}

	internal class WebServiceInfoOperationsCollection : InfoCollection<WebServiceOperationInfo, IWebServiceOperationInfo>
	{
		public WebServiceInfo WebServiceInfo { get; private set; }

		public WebServiceInfoOperationsCollection(WebServiceInfo parentInfo) : base(parentInfo.Provider, null)
		{
			this.WebServiceInfo = parentInfo;
		}

		private ReadOnlyWebServiceInfoOperationsCollection _readOnlyCopy;
		public ReadOnlyWebServiceInfoOperationsCollection ReadOnly
		{
			get
			{
				if (this._readOnlyCopy == null)
				{
					this._readOnlyCopy = new ReadOnlyWebServiceInfoOperationsCollection(ToReadOnlyList());
				}
				return this._readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Any change, add or remove, sets the flag to true. It is never cleared here, so it
			// can stay true after the last operation is removed.
			this.WebServiceInfo.Operations_HasMembers = true;

			// Get this outta here!-- now that an item has been added or removed
			this._readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
