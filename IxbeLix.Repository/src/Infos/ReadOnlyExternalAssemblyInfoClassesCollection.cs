using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	#region ReadOnlyExternalAssemblyInfoClassesCollection
	/// <summary>
	/// Represents a collection of IExternalClassInfo objects that cannot be modified.
	/// </summary>
	internal class ReadOnlyExternalAssemblyInfoClassesCollection : ReadOnlyInfoCollection<IExternalClassInfo>, IExternalAssemblyInfoClassesCollection
	{
		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ReadOnlyExternalAssemblyInfoClassesCollection" /> class.
		/// </summary>
		/// <param name="inner">The underlying collection of IExternalClassInfo objects.</param>
		internal ReadOnlyExternalAssemblyInfoClassesCollection(List<IExternalClassInfo> inner)
			: base(inner)
		{
		}
		#endregion
	}
	#endregion
}
