/*
 * Holds the action evaluations of one UsingStackValueEvalInfo and uses that parent's provider.
 * Readers get a read-only wrapper built from the current list. The wrapper is cached until the
 * next change notification, which also sets the parent's Actions_HasMembers flag. The read-only
 * class adds nothing beyond the interface to the generic read-only info collection.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Security;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Vocabulary;
		using IxbeLix.Repository.RuleElements;

	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;
	
	#endregion

	#region ReadOnly Collection
	internal class ReadOnlyUsingStackValueEvalInfoActionsCollection : ReadOnlyInfoCollection<IEvalInfo>, IUsingStackValueEvalInfoActionsCollection
	{
		internal ReadOnlyUsingStackValueEvalInfoActionsCollection(List<IEvalInfo> inner)
			: base(inner)
		{

		}

	}
	#endregion

	internal class UsingStackValueEvalInfoActionsCollection : InfoCollection<EvalInfo, IEvalInfo>
	{
		public UsingStackValueEvalInfo UsingStackValueEvalInfo {
			get;
			private set;
		}
	
		public UsingStackValueEvalInfoActionsCollection(UsingStackValueEvalInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			this.UsingStackValueEvalInfo = parentInfo;
		}
	
		private ReadOnlyUsingStackValueEvalInfoActionsCollection _readOnlyCopy;

		public ReadOnlyUsingStackValueEvalInfoActionsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					// Built lazily from the current list and reused by later reads until a change
					// clears it.
					_readOnlyCopy = new ReadOnlyUsingStackValueEvalInfoActionsCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Set on any change and never reset here. Clearing the cache afterwards ensures the
			// next ReadOnly read reflects the new contents.
			this.UsingStackValueEvalInfo.Actions_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
