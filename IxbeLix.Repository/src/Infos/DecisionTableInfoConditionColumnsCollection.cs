using System.Collections.Generic;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// A readonly wrapper for a InfoCollection of DecisionTableConditionColumnInfo objects.
	/// </summary>
	internal class ReadOnlyDecisionTableInfoConditionColumnsCollection : ReadOnlyInfoCollection<IDecisionTableConditionColumnInfo>, IDecisionTableInfoConditionColumnsCollection
	{
		internal ReadOnlyDecisionTableInfoConditionColumnsCollection(List<IDecisionTableConditionColumnInfo> inner)
			: base(inner)
		{
		}
	}
	
	/// <summary>
	/// Collection of DecisionTableConditionColumnInfo objects that can be serialized.
	/// </summary>
	internal class DecisionTableInfoConditionColumnsCollection : InfoCollection<DecisionTableConditionColumnInfo, IDecisionTableConditionColumnInfo>
	{
		private ReadOnlyDecisionTableInfoConditionColumnsCollection _readOnlyCopy = null;
		
		/// <summary>
		/// The info object that owns this collection.
		/// </summary>
		public DecisionTableInfo DecisionTableInfo { get; private set; }
		
		/// <summary>
		/// Creates an instance of a DecisionTableInfoConditionColumnsCollection object.
		/// </summary>
		public DecisionTableInfoConditionColumnsCollection(DecisionTableInfo parentInfo)
			: base(parentInfo.Provider)
		{
			this.DecisionTableInfo = parentInfo;
		}
		
		/// <summary>
		/// Returns a readonly copy of the collection.
		/// </summary>
		public ReadOnlyDecisionTableInfoConditionColumnsCollection ReadOnly
		{
			get
			{
				// The read-only wrapper is built lazily and cached until the collection next
				// changes.
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyDecisionTableInfoConditionColumnsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{            
			// Any change, including a removal, sets the flag to true, so it only means members
			// were added at some point. The cache is cleared before listeners run, so they see
			// fresh contents.
			this.DecisionTableInfo.ConditionColumns_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		
	}
}
