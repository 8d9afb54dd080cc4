using System.ComponentModel;

// ReSharper disable CheckNamespace

namespace IxbeLix.Repository.Infos
{
	#region ExternalClassInfoMethodsCollection
	/// <summary>
	/// Holds one class's methods and keeps a cached read-only view for callers that use the
	/// interface.
	/// </summary>
	internal class ExternalClassInfoMethodsCollection : InfoCollection<ExternalMethodInfo, IExternalMethodInfo>
	{
		#region Non Info Properties

		public ExternalClassInfo ExternalClassInfo { get; private set; }

		#endregion

		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Construction

		/// <summary>    
		/// Initializes a new instance of the <see cref="ExternalClassInfoMethodsCollection" /> class.
		/// </summary>
		/// <param name="parentInfo">Info that owns this collection.</param>
		public ExternalClassInfoMethodsCollection(ExternalClassInfo parentInfo)
			:base(parentInfo.Provider, null)
		{
			ExternalClassInfo = parentInfo;
		}

		#endregion

		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Other Methods

		private ReadOnlyExternalClassInfoMethodsCollection _readOnlyCopy;
		/// <summary>
		/// Returns a copy of this collection that cannot be modified.
		/// </summary>
		public ReadOnlyExternalClassInfoMethodsCollection ReadOnly
		{
			get
			{
				if(_readOnlyCopy == null)
				{
					// The view is built lazily and reused until the collection changes.
					_readOnlyCopy = new ReadOnlyExternalClassInfoMethodsCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Any change marks the owning class as having methods and drops the cached view, so it
			// is rebuilt on the next read.
			ExternalClassInfo.Methods_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		#endregion
	}
	#endregion
}
