/*
 * Holds the placeholder infos of one TemplatedLogicInfo and uses that parent's provider. It hands
 * out a read-only view, cached until the next change. Any change notification also sets the
 * parent's Placeholders_HasMembers flag.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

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

	internal class TemplatedLogicInfoPlaceholdersCollection : InfoCollection<TemplatedLogicPlaceholderInfo, ITemplatedLogicPlaceholderInfo>
	{
		public TemplatedLogicInfo TemplatedLogicInfo {
			get;
			private set;
		}
	
		public TemplatedLogicInfoPlaceholdersCollection(TemplatedLogicInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			this.TemplatedLogicInfo = parentInfo;
		}
	
		private ReadOnlyTemplatedLogicInfoPlaceholdersCollection _readOnlyCopy;

		public ReadOnlyTemplatedLogicInfoPlaceholdersCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					// Built lazily from the current list and reused until a change clears it.
					_readOnlyCopy = new ReadOnlyTemplatedLogicInfoPlaceholdersCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Set on every change notification and never reset here, so the flag reports that
			// changes happened rather than a live count.
			this.TemplatedLogicInfo.Placeholders_HasMembers = true;
			// Dropping the cache makes the next ReadOnly read rebuild from the changed list.
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
