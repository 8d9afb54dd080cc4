using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	#region ReadOnlyFunctionInfoRefreshExternalSourcePathsCollection
	/// <summary>
	/// Represents a collection of IExternalRefreshPathInfo objects that cannot be modified.
	/// </summary>
	internal class ReadOnlyFunctionInfoRefreshExternalSourcePathsCollection : ReadOnlyInfoCollection<IExternalRefreshPathInfo>, IFunctionInfoRefreshExternalSourcePathsCollection
	{
		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ReadOnlyFunctionInfoRefreshExternalSourcePathsCollection" /> class.
		/// </summary>
		/// <param name="inner">The underlying collection of IExternalRefreshPathInfo objects.</param>
		internal ReadOnlyFunctionInfoRefreshExternalSourcePathsCollection(List<IExternalRefreshPathInfo> inner)
			: base(inner)
		{
		}
		#endregion
	}
	#endregion
}
