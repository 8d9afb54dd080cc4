using IxbeLix.Repository.UDFs;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Internal interface, so only types in this assembly can expose UDF libraries through it.
	/// </summary>
	internal interface IContainsUdfs
	{
		UdfLibraryDefCollection UdfLibraries { get; }
	}
}
