namespace IxbeLix.Runtime
{
	/// <summary>
	/// Enum representing the valid types of log entries.
	/// </summary>
	[System.Flags]
	public enum InfoLevelLoggingTypes
	{
		/// <summary>
		/// No log entries
		/// </summary>
		None = 0,

		/// <summary>
		/// Entity creation messages.
		/// </summary>
		CreateEntity = 1,

		/// <summary>
		/// Decision invocation messages.
		/// </summary>
		CreateDecision = 2,

		/// <summary>
		/// Execute rules messages.
		/// </summary>
		ExecuteRules = 4,

		/// <summary>
		/// All InfoLevelLoggingTypes.
		/// </summary>
		All = CreateEntity | CreateDecision | ExecuteRules
	}
}
