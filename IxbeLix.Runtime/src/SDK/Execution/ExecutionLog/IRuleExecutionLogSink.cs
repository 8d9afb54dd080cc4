using System;
using System.Threading.Tasks;

namespace IxbeLix.Runtime.SDK.Execution.ExecutionLog
{
	/// <summary>
	/// Provides an extensibility point for emitting and persisting a <see cref="RuleExecutionLog"/>.
	/// </summary>
	public interface IRuleExecutionLogSink
	{
		/// <summary>
		/// Async form of EmitLog; both take the same session identity, log and statistics.
		/// </summary>
		Task EmitLogAsync(string serviceName, string ruleApplicationName, Guid sessionId, RuleExecutionLog log, RuleSessionStatistics stats);
		/// <summary>
		/// Synchronous form for callers that cannot await.
		/// </summary>
		void EmitLog(string serviceName, string ruleApplicationName, Guid sessionId, RuleExecutionLog log, RuleSessionStatistics stats);
	}
}
