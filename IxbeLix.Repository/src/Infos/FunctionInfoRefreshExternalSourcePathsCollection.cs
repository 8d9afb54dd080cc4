using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace IxbeLix.Repository.Infos
{
	#region FunctionInfoRefreshExternalSourcePathsCollection
	/// <summary>
	/// Holds the refresh paths that belong to one function, and keeps a cached read-only view of
	/// them.
	/// </summary>
	internal class FunctionInfoRefreshExternalSourcePathsCollection : InfoCollection<ExternalRefreshPathInfo, IExternalRefreshPathInfo>
	{
		#region Non Info Properties

		public FunctionInfo FunctionInfo { get; private set; }

		#endregion

		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Construction

		/// <summary>    
		/// Initializes a new instance of the <see cref="FunctionInfoRefreshExternalSourcePathsCollection" /> class.
		/// </summary>
		/// <param name="parentInfo">Info that owns this collection.</param>
		public FunctionInfoRefreshExternalSourcePathsCollection(FunctionInfo parentInfo)
			:base(parentInfo.Provider, null)
		{
			FunctionInfo = parentInfo;
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Other Methods

		private ReadOnlyFunctionInfoRefreshExternalSourcePathsCollection _readOnlyCopy;
		/// <summary>
		/// Returns a copy of this collection that cannot be modified.
		/// </summary>
		public ReadOnlyFunctionInfoRefreshExternalSourcePathsCollection ReadOnly
		{
			get
			{
				if(_readOnlyCopy == null)
				{
					// The view is created lazily and reused until the collection changes.
					_readOnlyCopy = new ReadOnlyFunctionInfoRefreshExternalSourcePathsCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Any add or remove marks the function as having refresh paths and drops the cached
			// view, so the next ReadOnly call rebuilds it.
			FunctionInfo.RefreshExternalSourcePaths_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		#endregion
	}
	#endregion
}
