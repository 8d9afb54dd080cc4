/*
 * Adds a flag test for whether engine logging includes summary statistics.
 */
namespace IxbeLix.Runtime
{
	internal static class EngineLogOptionsExtensions
	{
		public static bool IncludeSummaryStats(this EngineLogOptions logOptions)
		{
			return logOptions.HasFlag(EngineLogOptions.SummaryStatistics);
		}
	}
}
