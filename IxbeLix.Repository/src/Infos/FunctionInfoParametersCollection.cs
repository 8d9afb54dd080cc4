using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace IxbeLix.Repository.Infos
{
	#region FunctionInfoParametersCollection
	/// <summary>
	/// Holds a function's parameters in the order they were added, and keeps a cached read-only
	/// view of them.
	/// </summary>
	internal class FunctionInfoParametersCollection : InfoCollection<FunctionParameterInfo, IFunctionParameterInfo>
	{
		#region Non Info Properties

		public FunctionInfo FunctionInfo { get; private set; }

		#endregion

		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Construction

		/// <summary>    
		/// Initializes a new instance of the <see cref="FunctionInfoParametersCollection" /> class.
		/// </summary>
		/// <param name="parentInfo">Info that owns this collection.</param>
		public FunctionInfoParametersCollection(FunctionInfo parentInfo)
			:base(parentInfo.Provider, null)
		{
			FunctionInfo = parentInfo;
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Other Methods

		private ReadOnlyFunctionInfoParametersCollection _readOnlyCopy;
		/// <summary>
		/// Returns a copy of this collection that cannot be modified.
		/// </summary>
		public ReadOnlyFunctionInfoParametersCollection ReadOnly
		{
			get
			{
				if(_readOnlyCopy == null)
				{
					// The view is created on first read and reused until the parameters change.
					_readOnlyCopy = new ReadOnlyFunctionInfoParametersCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Any change marks the function as having parameters and drops the cached view, so the
			// next read sees the current list.
			FunctionInfo.Parameters_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		#endregion
	}
	#endregion
}
