using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace IxbeLix.Repository.Infos
{
	#region ExternalAssemblyInfoClassesCollection
	/// <summary>
	/// Holds the classes loaded for one external assembly and keeps a cached read-only view of them
	/// for callers outside this layer.
	/// </summary>
	internal class ExternalAssemblyInfoClassesCollection : InfoCollection<ExternalClassInfo, IExternalClassInfo>
	{
		#region Non Info Properties

		public ExternalAssemblyInfo ExternalAssemblyInfo { get; private set; }

		#endregion

		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Construction

		/// <summary>    
		/// Initializes a new instance of the <see cref="ExternalAssemblyInfoClassesCollection" /> class.
		/// </summary>
		/// <param name="parentInfo">Info that owns this collection.</param>
		public ExternalAssemblyInfoClassesCollection(ExternalAssemblyInfo parentInfo)
			:base(parentInfo.Provider, null)
		{
			ExternalAssemblyInfo = parentInfo;
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Other Methods

		private ReadOnlyExternalAssemblyInfoClassesCollection _readOnlyCopy;
		/// <summary>
		/// Returns a copy of this collection that cannot be modified.
		/// </summary>
		public ReadOnlyExternalAssemblyInfoClassesCollection ReadOnly
		{
			get
			{
				if(_readOnlyCopy == null)
				{
					// The view is built on first use and reused until the collection changes, so
					// repeated reads do not copy the list again.
					_readOnlyCopy = new ReadOnlyExternalAssemblyInfoClassesCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Any add or remove marks the owning assembly as having class members, and dropping
			// the cached view makes the next ReadOnly call rebuild it from the current contents.
			ExternalAssemblyInfo.Classes_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		#endregion
	}
	#endregion
}
