/*
 * The execution rings of a container. Each newly spawned ring has its Container set to the owner.
 * Changes mark the container as having rings and invalidate the cached read-only snapshot. The
 * collection can also produce a table that maps ring numbers to the next higher ring.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	internal class ContainerInfoContainerExecutionRingsCollection : InfoCollection<Infos.ContainerExecutionRingInfo, IContainerExecutionRingInfo>
	{
		#region Public Properties

		public ContainerInfo ContainerInfo { get; private set; }

		#endregion // Public Properties

		#region Private Fields and Auto-Properties

		private ReadOnlyContainerInfoContainerExecutionRingsCollection _readOnlyCopy;
		#endregion // Private Fields and Auto-Properties

		#region Constructors

		public ContainerInfoContainerExecutionRingsCollection(ContainerInfo parentInfo)
			// spawn initializer
			: base(parentInfo.Provider, info =>
			                            {
			                            	info.Container = parentInfo; }
				)
		{
			ContainerInfo = parentInfo;
		}

		#endregion // Constructors

		#region Public Methods

		public ReadOnlyContainerInfoContainerExecutionRingsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyContainerInfoContainerExecutionRingsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		#endregion // Public Methods

		#region Protected Methods

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			ContainerInfo.ContainerExecutionRings_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		#endregion // Protected Methods

		/// <summary>
		/// Maps each integer from -1 up to one below the highest ring number onto the nearest ring
		/// number strictly above it. For example, rings 2, 5, 5 and 7 give [2,5,7]: keys -1, 0 and
		/// 1 map to 2, keys 2, 3 and 4 map to 5, and keys 5 and 6 map to 7. The highest ring is
		/// never a key, and an empty collection gives an empty table.
		/// </summary>
		internal Dictionary<int, int> GenerateFromRingToRingLookupTable()
		{
			var result = new Dictionary<int, int>();

			var ringNumbers = this.Select(a => a.RingNumber).Distinct().OrderBy(a=>a).ToList();
			var previousValue = -1;

			foreach (var currentValue in ringNumbers)
			{
				// previousValue carries over between rings, so each key is written once.
				for (; previousValue < currentValue; ++previousValue)
				{
					result[previousValue] = currentValue;
				}
			}  

			return result;
		}
	}
}
