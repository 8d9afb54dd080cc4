#region Using Directives

using System;
using System.Threading.Tasks;

#endregion

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Logger to send high-level information about an active <see cref="RuleSession"/>.
	/// </summary>
	public interface IMetricLogger
	{
		/// <summary>
		/// Receive performance information about an active RuleSession.
		/// </summary>
		/// <param name="serviceName">The service or application name of the executing RuleSession.</param>
		/// <param name="ruleApplicationName">The full name (including Path) of the <see cref="RuleApplicationDef"/> used to load the 
		/// <see cref="CompiledRuleApplication"/> for the <see cref="RuleSession"/>.</param>
		/// <param name="metrics">An array of Metric objects specifying timing and CPU information about the RuleSession.</param>
		/// <returns>A <see cref="Task" /> that represents the asynchronous logging operation.</returns>
		Task LogMetricsAsync(string serviceName, string ruleApplicationName, Guid sessionId, Metric[] metrics);

		/// <summary>
		/// Receive performance information about an active RuleSession.
		/// </summary>
		/// <param name="serviceName">The service or application name of the executing RuleSession.</param>
		/// <param name="ruleApplicationName">The full name (including Path) of the <see cref="RuleApplicationDef"/> used to load the 
		/// <see cref="CompiledRuleApplication"/> for the <see cref="RuleSession"/>.</param>
		/// <param name="metrics">An array of Metric objects specifying timing and CPU information about the RuleSession.</param>
		void LogMetrics(string serviceName, string ruleApplicationName, Guid sessionId, Metric[] metrics);
	}
}
