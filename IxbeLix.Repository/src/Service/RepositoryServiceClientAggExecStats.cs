using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Aggregate exec time statistics for the IxbeLixRepositoryServiceClient.
	/// </summary>
	[Serializable]
	[Category("SGenCustomCategoryAttrib")]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RepositoryServiceClientAggExecStats
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RepositoryServiceClientAggExecStats" /> class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RepositoryServiceClientAggExecStats()
		{
			// Every timer starts as a fresh ExecStatInfo, so Merge and the report can read them
			// without null checks.
			Clear();
		}

		/// <summary>
		/// Stamped when the instance is built; Merge only ever moves it earlier.
		/// </summary>
		private DateTime _startTime = DateTime.Now;
		/// <summary>
		/// Get or set the timestamp when statistics collection was first started.
		/// </summary>
		/// <value>The start timestamp.</value>
		public DateTime StartTimeStamp
		{
			get { return _startTime; }
			set { _startTime = value; }
		}

		private ExecStatInfo _cacheGetTime;
		/// <summary>
		/// The execution time for local cache-based requests in the client, e.g. GetCatalogEntries(Guid...), GetCatalogEntry(Guid...), GetCatalogEntry(string, DefType).
		/// </summary>
		/// <value>This provides accumulated/running execution times for cache operations.</value>
		public ExecStatInfo CacheGetTime
		{
			get { return _cacheGetTime; }
			set { _cacheGetTime = value; }
		}

		private ExecStatInfo _defSerializationTime;
		/// <summary>
		/// The execution time for serializing Def-related requests to/from the server.
		/// </summary>
		/// <value>This provides accumulated/running execution times for Def (de)serialization to (from) the server.</value>
		public ExecStatInfo DefSerializationTime
		{
			[DebuggerStepThrough]
			get { return _defSerializationTime; }
			[DebuggerStepThrough]
			set { _defSerializationTime = value; }
		}

		private ExecStatInfo _nonCacheGetTime;
		/// <summary>
		/// The execution time for non-cached GetCatalogEntries calls in the client.
		/// </summary>
		/// <value>This provides accumulated/running execution times for non-cached GetCatalogEntries calls.</value>
		public ExecStatInfo GetTime
		{
			[DebuggerStepThrough]
			get { return _nonCacheGetTime; }
			[DebuggerStepThrough]
			set { _nonCacheGetTime = value; }
		}

		private ExecStatInfo _nonCacheGetInfoTime;
		/// <summary>
		/// The execution time for non-cached GetInfo calls in the client.
		/// </summary>
		/// <value>This provides accumulated/running execution times for non-cached GetInfo calls.</value>
		public ExecStatInfo GetInfoTime
		{
			[DebuggerStepThrough]
			get { return _nonCacheGetInfoTime; }
			[DebuggerStepThrough]
			set { _nonCacheGetInfoTime = value; }
		}

		private ExecStatInfo _otherServiceCallTime;
		/// <summary>
		/// The execution time for all other non-cached services in client (CheckIn, CheckOut, UndoCheckOut, DeleteCatalogEntry, RenameCatalogEntry, GetValueLists, GetValueListValues, GetSharedRules).
		/// </summary>
		/// <value>This provides accumulated/running execution times for non-cached calls to miscellaneous services.</value>
		public ExecStatInfo OtherServiceCallTime
		{
			[DebuggerStepThrough]
			get { return _otherServiceCallTime; }
			[DebuggerStepThrough]
			set { _otherServiceCallTime = value; }
		}
		private ExecStatInfo _webServiceCallTime;
		/// <summary>
		/// The execution time waiting for web service requests and responses.
		/// </summary>
		/// <value>This provides accumulated/running execution times for remote web service.</value>
		public ExecStatInfo WebServiceCallTime
		{
			[DebuggerStepThrough]
			get { return _webServiceCallTime; }
			[DebuggerStepThrough]
			set { _webServiceCallTime = value; }
		}

		private ExecStatInfo _encryptionTime;
		/// <summary>
		/// The execution time for encrypting requests in the client.
		/// </summary>
		/// <value>This provides accumulated/running execution times for encryption.</value>
		public ExecStatInfo EncryptionTime
		{
			[DebuggerStepThrough]
			get { return _encryptionTime; }
			[DebuggerStepThrough]
			set { _encryptionTime = value; }
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Clear()
		{
			// Replaces every timer with a new instance rather than resetting it, so a timer handed
			// out earlier keeps its old totals and stops being counted. The start timestamp is
			// left as it was.
			_cacheGetTime = new ExecStatInfo();
			_defSerializationTime = new ExecStatInfo();
			_encryptionTime = new ExecStatInfo();
			_nonCacheGetTime = new ExecStatInfo();
			_nonCacheGetInfoTime = new ExecStatInfo();
			_webServiceCallTime = new ExecStatInfo();
			_otherServiceCallTime = new ExecStatInfo();
		}

		/// <summary>
		/// Merges the specified stats.
		/// </summary>
		/// <param name="stats">The stats.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Merge(RepositoryServiceClientAggExecStats stats)
		{
			// Keeps the earlier of the two start times, so a merged set reports when its oldest
			// collection began.
			if (stats.StartTimeStamp < StartTimeStamp)
			{
				_startTime = stats.StartTimeStamp;
			}
			// Each category adds to its own counterpart; a null stats argument or a null timer on
			// either side throws here.
			CacheGetTime.Merge(stats.CacheGetTime);
			DefSerializationTime.Merge(stats.DefSerializationTime);
			EncryptionTime.Merge(stats.EncryptionTime);
			GetTime.Merge(stats.GetTime);
			GetInfoTime.Merge(stats.GetInfoTime);
			OtherServiceCallTime.Merge(stats.OtherServiceCallTime);
			WebServiceCallTime.Merge(stats.WebServiceCallTime);
		}

		/// <summary>
		/// Gets a report containing the running execution times and total number of calls per service type.  RunningTotalAll property is also specified.
		/// </summary>
		/// <returns>All service running totals without respect to inheritance.</returns>
		public string GetRunningTotalAllReport()
		{
			var sb = new StringBuilder();

			sb.AppendFormat("RepositoryServiceClientAggExecStats.StartTimeStamp: {0}", StartTimeStamp.ToString("yyyy-MM-ddTHH:mm:ss"));
			sb.AppendLine();

			// Categories with no samples are left out of the report, so a line appears only once
			// that operation has run.
			if (EncryptionTime.SampleCount > 0)
			{
				// Each line gives the running total in milliseconds to three places, then the
				// sample count, e.g. "EncryptionTime: 12.500ms 4".
				sb.AppendFormat("RepositoryServiceClientAggExecStats.EncryptionTime: {0}ms {1}", EncryptionTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), EncryptionTime.SampleCount);
				sb.AppendLine();
			}

			if (GetTime.SampleCount > 0)
			{
				sb.AppendFormat("RepositoryServiceClientAggExecStats.GetTime: {0}ms {1}", GetTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), GetTime.SampleCount);
				sb.AppendLine();
			}

			if (OtherServiceCallTime.SampleCount > 0)
			{
				sb.AppendFormat("RepositoryServiceClientAggExecStats.OtherServiceCallTime: {0}ms {1}", OtherServiceCallTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), OtherServiceCallTime.SampleCount);
				sb.AppendLine();
			}

			if (GetInfoTime.SampleCount > 0)
			{
				sb.AppendFormat("RepositoryServiceClientAggExecStats.GetInfoTime: {0}ms {1}", GetInfoTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), GetInfoTime.SampleCount);
				sb.AppendLine();
			}

			if (CacheGetTime.SampleCount > 0)
			{
				sb.AppendFormat("RepositoryServiceClientAggExecStats.CacheGetTime: {0}ms {1}", CacheGetTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), CacheGetTime.SampleCount);
				sb.AppendLine();
			}

			if (DefSerializationTime.SampleCount > 0)
			{
				sb.AppendFormat("RepositoryServiceClientAggExecStats.DefSerializationTime: {0}ms {1}", DefSerializationTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), DefSerializationTime.SampleCount);
				sb.AppendLine();
			}

			if (WebServiceCallTime.SampleCount > 0)
			{
				sb.AppendFormat("RepositoryServiceClientAggExecStats.WebServiceCallTime: {0}ms {1}", WebServiceCallTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), WebServiceCallTime.SampleCount);
				sb.AppendLine();
			}

			// The thread id is that of the caller building the report, not of the threads that
			// recorded the times.
			sb.AppendFormat("ThreadId: {0}", System.Threading.Thread.CurrentThread.ManagedThreadId);
			sb.AppendLine();

			// RunningTotalAll is in microseconds, so dividing by 1000.0 gives milliseconds: 12,345
			// becomes "12.345ms".
			sb.AppendFormat("RepositoryServiceClientAggExecStats.RunningTotalAll: {0}ms", (RunningTotalAll / 1000.0).ToString("#0.000"));
			sb.AppendLine();
			return sb.ToString();
		}

		/// <summary>
		/// Gets the AGGREGATE combined total running execution time for all tracked services (measures non overlapping CacheGet+Get+GetInfo+SerializeDef+OtherServices).
		/// </summary>
		/// <value>The service running total all's ticks.</value>
		public long RunningTotalAll
		{
			[DebuggerStepThrough]
			get { return (CacheGetTime.RunningTotal + GetTime.RunningTotal + GetInfoTime.RunningTotal + DefSerializationTime.RunningTotal + OtherServiceCallTime.RunningTotal).Ticks / 10L; }
		}

	}
}
