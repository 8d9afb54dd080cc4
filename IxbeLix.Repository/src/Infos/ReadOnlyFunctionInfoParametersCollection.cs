using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	#region ReadOnlyFunctionInfoParametersCollection
	/// <summary>
	/// Represents a collection of IFunctionParameterInfo objects that cannot be modified.
	/// </summary>
	internal class ReadOnlyFunctionInfoParametersCollection : ReadOnlyInfoCollection<IFunctionParameterInfo>, IFunctionInfoParametersCollection
	{
		///////////////////////////////////////////////////////////////////////////////////////////////
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ReadOnlyFunctionInfoParametersCollection" /> class.
		/// </summary>
		/// <param name="inner">The underlying collection of IFunctionParameterInfo objects.</param>
		internal ReadOnlyFunctionInfoParametersCollection(List<IFunctionParameterInfo> inner)
			: base(inner)
		{
		}
		#endregion
	}
	#endregion
}
