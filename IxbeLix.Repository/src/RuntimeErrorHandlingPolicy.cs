namespace IxbeLix.Repository
{
	/// <summary>
	/// Defines how the runtime should handle error diagnostics that can occur during a session.
	/// </summary>
	public enum RuntimeErrorHandlingPolicy
	{
		/// <summary>
		/// Continue with the execution of the next Rule Set. 
		/// </summary>
		ContinueWithNextRuleSet = 0,
		/// <summary>
		/// Continue with the execution of the next rule.
		/// </summary>
		ContinueWithNextRule = 1,
		/// <summary>
		/// Halt to the execution of any further rules including ones within different Rule Sets. Once a the Halt operation is expessed, the entire
		/// Rule Application halts execution.
		/// </summary>
		Halt = 3
	}
}
