/*
 * Immutable pair of a core count and the CoreCountSource it came from, set once by the internal
 * constructor.
 */
namespace IxbeLix.Repository.Licensing
{
	internal sealed class CoreCountDetails : ICoreCountDetails
	{
		internal CoreCountDetails(int coreCount, CoreCountSource source)
		{
			CoreCount = coreCount;
			CoreCountSource = source;
		}

		public int CoreCount { get;}

		public CoreCountSource CoreCountSource { get; }
	}
}
