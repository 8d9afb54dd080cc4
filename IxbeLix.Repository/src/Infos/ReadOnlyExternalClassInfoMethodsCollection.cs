using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	#region ReadOnlyExternalClassInfoMethodsCollection
	/// <summary>
	/// Represents a collection of IExternalMethodInfo objects that cannot be modified.
	/// </summary>
	internal class ReadOnlyExternalClassInfoMethodsCollection : ReadOnlyInfoCollection<IExternalMethodInfo>, IExternalClassInfoMethodsCollection
	{
		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ReadOnlyExternalClassInfoMethodsCollection" /> class.
		/// </summary>
		/// <param name="inner">The underlying collection of IExternalMethodInfo objects.</param>
		internal ReadOnlyExternalClassInfoMethodsCollection(List<IExternalMethodInfo> inner)
			: base(inner)
		{
		}
		#endregion
	}
	#endregion
}
