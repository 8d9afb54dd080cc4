using System.Collections.Generic;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// A readonly wrapper for a InfoCollection of DecisionTableRowInfo objects.
	/// </summary>
	internal class ReadOnlyDecisionTableInfoRowsCollection : ReadOnlyInfoCollection<IDecisionTableRowInfo>, IDecisionTableInfoRowsCollection
	{
		internal ReadOnlyDecisionTableInfoRowsCollection(List<IDecisionTableRowInfo> inner)
			: base(inner)
		{
		}
	}
	
	/// <summary>
	/// Collection of DecisionTableRowInfo objects that can be serialized.
	/// </summary>
	internal class DecisionTableInfoRowsCollection : InfoCollection<DecisionTableRowInfo, IDecisionTableRowInfo>
	{
		private ReadOnlyDecisionTableInfoRowsCollection _readOnlyCopy = null;
		
		/// <summary>
		/// The info object that owns this collection.
		/// </summary>
		public DecisionTableInfo DecisionTableInfo { get; private set; }
		
		/// <summary>
		/// Creates an instance of a DecisionTableInfoRowsCollection object.
		/// </summary>
		public DecisionTableInfoRowsCollection(DecisionTableInfo parentInfo)
			: base(parentInfo.Provider)
		{
			this.DecisionTableInfo = parentInfo;
		}
		
		/// <summary>
		/// Returns a readonly copy of the collection.
		/// </summary>
		public ReadOnlyDecisionTableInfoRowsCollection ReadOnly
		{
			get
			{
				// The read-only wrapper is cached until a collection change clears it.
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyDecisionTableInfoRowsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{            
			// A change of any kind sets the flag to true. The cache is cleared before notifying,
			// so handlers read current rows.
			this.DecisionTableInfo.Rows_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		
	}
}
