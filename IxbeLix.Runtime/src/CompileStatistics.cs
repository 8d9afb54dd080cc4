/*
 * Collects lists of elapsed times, one list per timed step, for one compile session, and each list
 * gains an entry per call timed through RecordDuration. MergeCompileStats in
 * CatalogRuleApplicationStatistics later adds every entry of the four catalog lists as a sample.
 */
using System;
using System.Collections.Generic;

using IxbeLix.Common.Instrumentation;

namespace IxbeLix.Runtime
{
	internal sealed class CompileStatistics
	{
		public List<TimeSpan> MetadataCompileTime;
		public List<TimeSpan> FunctionCompileTime;

		public List<TimeSpan> CatalogPurgeCacheTime;
		public List<TimeSpan> CatalogTotalClientCallTime;
		public List<TimeSpan> CatalogTotalServerCallTime;
		public List<TimeSpan> CatalogRuleApplicationDownloadTime;
		public List<TimeSpan> CatalogRuleApplicationCacheLoadTime;
		public List<TimeSpan> CatalogRuleApplicationVersionCheckTime;

		public bool IsBackgroundCompilation;

		public CompileStatistics(Guid sessionId, IHighResolutionTimer timer)
		{
			SessionId = sessionId;
			Timer = timer;
			MetadataCompileTime = new List<TimeSpan>();
			FunctionCompileTime = new List<TimeSpan>();
			CatalogPurgeCacheTime = new List<TimeSpan>();
			CatalogTotalClientCallTime = new List<TimeSpan>();
			CatalogTotalServerCallTime = new List<TimeSpan>();
			CatalogRuleApplicationDownloadTime = new List<TimeSpan>();
			CatalogRuleApplicationCacheLoadTime = new List<TimeSpan>();
			CatalogRuleApplicationVersionCheckTime = new List<TimeSpan>();
		}

		public Guid SessionId { get; }
		public string RequestId { get; set; }
		public IHighResolutionTimer Timer { get; }

		/// <summary>
		/// The clock starts before function runs, and the elapsed time goes into stat only after
		/// function returns. A failing call therefore leaves no sample unless recordOnException is
		/// true, and the bare throw rethrows the exception with its stack trace intact.
		/// </summary>
		public T RecordDuration<T>(List<TimeSpan> stat, Func<T> function, bool recordOnException = false)
		{
			var startTime = Timer.UtcNow;
			try
			{
				var result = function();
				stat.Add(Timer.GetDuration(startTime));
				return result;
			}
			catch
			{
				if (recordOnException)
				{
					stat.Add(Timer.GetDuration(startTime));
				}
				throw;
			}
		}
	}
}
