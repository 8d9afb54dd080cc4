using System;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Enum representing the valid types of Engine log entries.
	/// </summary>
	[Flags]
	public enum EngineLogOptions
	{
		/// <summary>
		/// No engine log entries
		/// </summary>
		None = 0,

		/// <summary>
		/// Includes log entries for each rule execution
		/// </summary>
		Execution = 1,

		/// <summary>
		/// Includes log entries for each state change
		/// </summary>
		StateChanges = 2,

		/// <summary>
		/// Includes log entries for a summary of execution statistics
		/// </summary>
		SummaryStatistics = 4,

		/// <summary>
		/// Includes log entries for detailed execution statistics
		/// </summary>
		DetailStatistics = 8,

		/// <summary>
		/// Includes log entries after each rule containing engine state following rule execution
		/// </summary>
		RuleTrace = 16,

		/// <summary>
		/// Includes detailed log entries for each recorded value change during each rule execution
		/// </summary>
		RuleValues = 32
	}
}
