using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Aggregate exec time statistics for the IxbeLixRepositoryService.
	/// </summary>
	[Serializable]
	[Category("SGenCustomCategoryAttrib")]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[Obfuscation(ApplyToMembers = true)]
	public class RepositoryServiceServerAggExecStats
	{
		/// <summary>
		/// Static, so it is shared by every instance in the AppDomain and set only by the first
		/// constructor call. Nothing shown reads it.
		/// </summary>
		private static DateTime _firstInstantiatedInAppDomain = DateTime.MinValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="RepositoryServiceServerAggExecStats" /> class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RepositoryServiceServerAggExecStats()
		{
			// Not locked, so two constructors racing on first use may each write the current time;
			// the values differ only slightly.
			if (_firstInstantiatedInAppDomain == DateTime.MinValue)
			{
				_firstInstantiatedInAppDomain = DateTime.Now;
			}
			// Gives every timer a fresh instance and zeroes the retry count before any Merge or
			// report reads them.
			Clear();
		}

		/// <summary>
		/// Unlike the client class, Merge here never changes the start time, so a merged set keeps
		/// the receiving instance's start.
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

		private ExecStatInfo _dbDiagnosticQueryTime;
		/// <summary>
		/// Gets the running total time for execution of diagnostic queries (only applicable to models library and ARCs).  This is a subset of the DbQueryTime.
		/// </summary>
		/// <value>The db diagnostic query time.</value>
		internal ExecStatInfo DbDiagnosticQueryTime
		{
			[DebuggerStepThrough]
			get { return _dbDiagnosticQueryTime; }
			[DebuggerStepThrough]
			set { _dbDiagnosticQueryTime = value; }
		}

		private ExecStatInfo _dbQueryTime;
		/// <summary>
		/// The execution time for database queries.
		/// </summary>
		/// <value>Execution time for database queries.</value>
		internal ExecStatInfo DbQueryTime
		{
			[DebuggerStepThrough]
			get { return _dbQueryTime; }
			[DebuggerStepThrough]
			set { _dbQueryTime = value; }
		}

		private ExecStatInfo _dbReadTime;
		/// <summary>
		/// The execution time for Readng Def related records (def, testcase, reference) from the ADO.NET Data reader.
		/// </summary>
		/// <value>Execution time for database queries</value>
		internal ExecStatInfo DbReadTime
		{
			[DebuggerStepThrough]
			get { return _dbReadTime; }
			[DebuggerStepThrough]
			set { _dbReadTime = value; }
		}

		private ExecStatInfo _dbWriteTime;
		/// <summary>
		/// The execution time for writing a Def to the database.
		/// </summary>
		/// <value>Execution time for saving a def to the database (excl the initial write commit time).</value>
		internal ExecStatInfo DbWriteTime
		{
			[DebuggerStepThrough]
			get { return _dbWriteTime; }
			[DebuggerStepThrough]
			set { _dbWriteTime = value; }
		}

		private ExecStatInfo _dbCommitTime;
		/// <summary>
		/// The web service call time of commiting the initial start SQL transaction request to the database during write operations.
		/// </summary>
		/// <value>Execution time for committing the start of a DB transaction for querying or writing.</value>
		internal ExecStatInfo DbCommitTime
		{
			[DebuggerStepThrough]
			get { return _dbCommitTime; }
			[DebuggerStepThrough]
			set { _dbCommitTime = value; }
		}

		private ExecStatInfo _defSerializationTime;
		/// <summary>
		/// The execution time for Def-related serialization to/from the database.
		/// </summary>
		/// <value>Execution time for serializing Def-related requests.</value>
		internal ExecStatInfo DefSerializationTime
		{
			[DebuggerStepThrough]
			get { return _defSerializationTime; }
			[DebuggerStepThrough]
			set { _defSerializationTime = value; }
		}

		private ExecStatInfo _encryptionTime;
		/// <summary>
		/// The execution time for Encrypting server responses.
		/// </summary>
		/// <value>All encryption time on the server.</value>
		internal ExecStatInfo EncryptionTime
		{
			[DebuggerStepThrough]
			get { return _encryptionTime; }
			[DebuggerStepThrough]
			set { _encryptionTime = value; }
		}

		private ExecStatInfo _authenticationTime;
		/// <summary>
		/// The execution time for Authentication checks.
		/// </summary>
		/// <value>All token authentication time on the server.</value>
		internal ExecStatInfo AuthenticationTime
		{
			[DebuggerStepThrough]
			get { return _authenticationTime; }
			[DebuggerStepThrough]
			set { _authenticationTime = value; }
		}

		private ExecStatInfo _permissionCheckTime;
		/// <summary>
		/// The execution time for Permission checks.
		/// </summary>
		/// <value>All permission check time on the server.</value>
		internal ExecStatInfo PermissionCheckTime
		{
			[DebuggerStepThrough]
			get { return _permissionCheckTime; }
			[DebuggerStepThrough]
			set { _permissionCheckTime = value; }
		}

		private int _readRetryCount;
		/// <summary>
		/// Gets the number of read retries that occurred due to transaction deadlock.
		/// </summary>
		/// <value>The read retry count.</value>
		internal int ReadRetryCount
		{
			[DebuggerStepThrough]
			get { return _readRetryCount; }
			[DebuggerStepThrough]
			set { _readRetryCount = value; }
		}

		/// <summary>
		/// Gets an approximate AGGREGATE combined total running execution time for all tracked services (service calls are not necessarily serial so actual server exec time might legitimately exceed this time).  Measures server-side service performance.
		/// </summary>
		/// <value>The service running total all's ticks.</value>
		public long TotalExecTime
		{
			// Sums all nine timers and returns microseconds (ticks / 10). Diagnostic query time is
			// described as a subset of DbQueryTime yet is added on top of it, so that time is
			// counted twice.
			get { return (DbQueryTime.RunningTotal + DbDiagnosticQueryTime.RunningTotal + DbReadTime.RunningTotal + DbWriteTime.RunningTotal + DbCommitTime.RunningTotal + DefSerializationTime.RunningTotal + EncryptionTime.RunningTotal + AuthenticationTime.RunningTotal + PermissionCheckTime.RunningTotal).Ticks / 10L; }
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Clear()
		{
			// Replaces every timer with a new instance, so references handed out earlier no longer
			// feed this set.
			_dbQueryTime = new ExecStatInfo();
			_dbDiagnosticQueryTime = new ExecStatInfo();
			_dbReadTime = new ExecStatInfo();
			_dbWriteTime = new ExecStatInfo();
			_dbCommitTime = new ExecStatInfo();
			_defSerializationTime = new ExecStatInfo();
			_encryptionTime = new ExecStatInfo();
			_authenticationTime = new ExecStatInfo();
			_permissionCheckTime = new ExecStatInfo();
			_readRetryCount = 0;
		}

		/// <summary>
		/// Merges the specified stats.
		/// </summary>
		/// <param name="stats">The stats.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Merge(RepositoryServiceServerAggExecStats stats)
		{
			// Adds each timer to its counterpart; a null stats argument throws here.
			DbQueryTime.Merge(stats.DbQueryTime);
			DbDiagnosticQueryTime.Merge(stats.DbDiagnosticQueryTime);
			DbReadTime.Merge(stats.DbReadTime);
			DbWriteTime.Merge(stats.DbWriteTime);
			DbCommitTime.Merge(stats.DbCommitTime);
			DefSerializationTime.Merge(stats.DefSerializationTime);
			EncryptionTime.Merge(stats.EncryptionTime);
			AuthenticationTime.Merge(stats.AuthenticationTime);
			PermissionCheckTime.Merge(stats.PermissionCheckTime);
			// Retry counts are plain ints and are added, not merged like the timers.
			ReadRetryCount += stats.ReadRetryCount;
		}

		/// <summary>
		/// Gets a report containintg all max and average execution times as well as total number of calls per service type.  RunningTotalAll property is also specified.
		/// </summary>
		/// <returns>All service running totals without respect to inheritance.</returns>
		public string GetRunningTotalAllReport()
		{
			var sb = new System.Text.StringBuilder();
			// The format string already ends in a newline and AppendLine adds a second, so a blank
			// line follows the timestamp.
			sb.AppendFormat("StartTimeStamp: {0}" + System.Environment.NewLine, StartTimeStamp.ToString("yyyy-MM-ddTHH:mm:ss"));
			sb.AppendLine();

			if (DbQueryTime.SampleCount > 0)
			{
				// Query, read, write and diagnostic lines also show the longest single sample; the
				// other lines show only the total and the count.
				sb.AppendFormat("DbQueryTime: {0}ms (max {1}ms) {2}", DbQueryTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), DbQueryTime.Max.TotalMilliseconds.ToString("#0.000"), DbQueryTime.SampleCount);
				sb.AppendLine();
			}

			if (DbReadTime.SampleCount > 0)
			{
				sb.AppendFormat("DbReadTime: {0}ms (max {1}ms) {2}", DbReadTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), DbReadTime.Max.TotalMilliseconds.ToString("#0.000"), DbReadTime.SampleCount);
				sb.AppendLine();
			}

			if (DbWriteTime.SampleCount > 0)
			{
				sb.AppendFormat("DbWriteTime: {0}ms (max {1}ms) {2}", DbWriteTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), DbWriteTime.Max.TotalMilliseconds.ToString("#0.000"), DbWriteTime.SampleCount);
				sb.AppendLine();
			}

			if (DbCommitTime.SampleCount > 0)
			{
				sb.AppendFormat("DbCommitTime: {0}ms {1}", DbCommitTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), DbCommitTime.SampleCount);
				sb.AppendLine();
			}

			if (DbDiagnosticQueryTime.SampleCount > 0)
			{
				sb.AppendFormat("DbDiagnosticQueryTime: {0}ms (max {1}ms) {2}", DbDiagnosticQueryTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), DbDiagnosticQueryTime.Max.TotalMilliseconds.ToString("#0.000"), DbDiagnosticQueryTime.SampleCount);
				sb.AppendLine();
			}

			if (DefSerializationTime.SampleCount > 0)
			{
				sb.AppendFormat("DefSerializationTime: {0}ms {1}", DefSerializationTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), DefSerializationTime.SampleCount);
				sb.AppendLine();
			}

			if (EncryptionTime.SampleCount > 0)
			{
				sb.AppendFormat("EncryptionTime: {0}ms {1}", EncryptionTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), EncryptionTime.SampleCount);
				sb.AppendLine();
			}

			if (AuthenticationTime.SampleCount > 0)
			{
				sb.AppendFormat("AuthenticationTime: {0}ms {1}", AuthenticationTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), AuthenticationTime.SampleCount);
				sb.AppendLine();
			}

			if (PermissionCheckTime.SampleCount > 0)
			{
				sb.AppendFormat("PermissionCheckTime: {0}ms {1}", PermissionCheckTime.RunningTotal.TotalMilliseconds.ToString("#0.000"), PermissionCheckTime.SampleCount);
				sb.AppendLine();
			}

			// The retry line is left out while no deadlock retry has been counted.
			if (ReadRetryCount > 0)
			{
				sb.AppendFormat("ReadRetryCount: {0}", ReadRetryCount);
				sb.AppendLine();
			}

			// TotalExecTime is in microseconds, so 2,500 is shown as "2.500ms".
			sb.AppendFormat("TotalExecTime: {0}ms", (TotalExecTime / 1000.0).ToString("#0.000"));
			sb.AppendLine();

			sb.AppendFormat("ThreadId: {0}", Thread.CurrentThread.ManagedThreadId);
			sb.AppendLine();
			return sb.ToString();
		}

		/// <summary>
		/// Gets the running total all ticks.
		/// </summary>
		/// <value>The running total all ticks.</value>
		public long RunningTotalAll
		{
			[DebuggerStepThrough]
			get { return TotalExecTime; }
		}
	}
}
