/*
 * Pairs a web service's embedded schema collection with a cached read-only view. ReadOnly builds
 * the view on first use and reuses it until the collection changes. On a change, the handler drops
 * the cache and marks the parent as having members.
 */
using System.ComponentModel;
using System.Collections.Generic;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyWebServiceInfoEmbeddedSchemaInfosCollection : ReadOnlyInfoCollection<IWebServiceEmbeddedSchemaInfo>, IWebServiceInfoEmbeddedSchemaInfosCollection
	{
		internal ReadOnlyWebServiceInfoEmbeddedSchemaInfosCollection(List<IWebServiceEmbeddedSchemaInfo> inner) : base(inner) { }
	}

	internal class WebServiceInfoEmbeddedSchemaInfosCollection : InfoCollection<WebServiceEmbeddedSchemaInfo, IWebServiceEmbeddedSchemaInfo>
	{
		public WebServiceInfo WebServiceInfo { get; private set; }

		public WebServiceInfoEmbeddedSchemaInfosCollection(WebServiceInfo parentInfo) : base(parentInfo.Provider, null)
		{
			this.WebServiceInfo = parentInfo;
		}

		private ReadOnlyWebServiceInfoEmbeddedSchemaInfosCollection _readOnlyCopy;
		public ReadOnlyWebServiceInfoEmbeddedSchemaInfosCollection ReadOnly
		{
			get
			{
				// Built lazily, so a collection that is never read through its interface never
				// allocates a view.
				if (this._readOnlyCopy == null)
				{
					this._readOnlyCopy = new ReadOnlyWebServiceInfoEmbeddedSchemaInfosCollection(ToReadOnlyList());
				}
				return this._readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// This flag is set on every change, removals included, and nothing here sets it back
			// to false.
			this.WebServiceInfo.EmbeddedSchemaInfos_HasMembers = true;

			// Get this outta here!-- now that an item has been added or removed
			this._readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
