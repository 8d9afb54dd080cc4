using System.Collections.Generic;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// A readonly wrapper for a InfoCollection of DecisionTableActionColumnInfo objects.
	/// </summary>
	internal class ReadOnlyDecisionTableInfoActionColumnsCollection : ReadOnlyInfoCollection<IDecisionTableActionColumnInfo>, IDecisionTableInfoActionColumnsCollection
	{
		internal ReadOnlyDecisionTableInfoActionColumnsCollection(List<IDecisionTableActionColumnInfo> inner)
			: base(inner)
		{
		}
	}
	
	/// <summary>
	/// Collection of DecisionTableActionColumnInfo objects that can be serialized.
	/// </summary>
	internal class DecisionTableInfoActionColumnsCollection : InfoCollection<DecisionTableActionColumnInfo, IDecisionTableActionColumnInfo>
	{
		private ReadOnlyDecisionTableInfoActionColumnsCollection _readOnlyCopy = null;
		
		/// <summary>
		/// The info object that owns this collection.
		/// </summary>
		public DecisionTableInfo DecisionTableInfo { get; private set; }
		
		/// <summary>
		/// Creates an instance of a DecisionTableInfoActionColumnsCollection object.
		/// </summary>
		public DecisionTableInfoActionColumnsCollection(DecisionTableInfo parentInfo)
			: base(parentInfo.Provider)
		{
			this.DecisionTableInfo = parentInfo;
		}
		
		/// <summary>
		/// Returns a readonly copy of the collection.
		/// </summary>
		public ReadOnlyDecisionTableInfoActionColumnsCollection ReadOnly
		{
			get
			{
				// The read-only wrapper is built lazily from the current list and reused until the
				// collection next changes.
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyDecisionTableInfoActionColumnsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{            
			// The flag is set to true on any change, including removals. The cache is dropped
			// before the base event fires.
			this.DecisionTableInfo.ActionColumns_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		
	}
}
