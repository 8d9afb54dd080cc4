/*
 * An editable collection of the fields anchored to a parent container. Any change marks the
 * container as having members and drops the cached read-only snapshot. The next read of ReadOnly
 * then builds a fresh copy.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
	internal class ContainerInfoAnchoredParentFieldsCollection : InfoCollection<FieldInfo, IFieldInfo>
	{
		#region Public Properties

		public ContainerInfo ContainerInfo { get; private set; }

		#endregion // Public Properties

		#region Private Fields and Auto-Properties

		private ReadOnlyContainerInfoAnchoredParentFieldsCollection _readOnlyCopy;

		#endregion // Private Fields and Auto-Properties

		#region Constructors

		/// <summary>
		/// Passes a null spawn initializer, so newly added fields are not linked back to the
		/// container here.
		/// </summary>
		public ContainerInfoAnchoredParentFieldsCollection(ContainerInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			ContainerInfo = parentInfo;
		}

		#endregion // Constructors

		#region Public Methods

		public ReadOnlyContainerInfoAnchoredParentFieldsCollection ReadOnly
		{
			get
			{
				// The snapshot is built on first access and reused until a change clears it.
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyContainerInfoAnchoredParentFieldsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		#endregion // Public Methods

		#region Protected Methods

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// The flag is set on any change, removals included, and is never reset to false here.
			ContainerInfo.AnchoredParentFields_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		#endregion // Protected Methods
	}
}
