namespace IxbeLix.Runtime
{
	/// <summary>
	/// Identifies the high-level status of the RuleSessionPool and BackgroundUpdateRuleApplicationRunnable.
	/// </summary>
	internal enum BackgroundCompilationStatus
	{
		/// <summary>
		/// This indicates that the RuleSessionPool or BackgroundUpdateRuleApplicationRunnable is
		/// neither checking for nor retrieving a more recent rule application.
		/// </summary>
		Idle,
		/// <summary>
		/// This indicates that the RuleSessionPool or BackgroundUpdateRuleApplicationRunnable is checking for a more recent compiled rule application,
		/// or is about to do so upon completing its current task.
		/// This could be to adjust the depth of the RuleSessionPool or to retrieve a new compiled rule application.
		/// </summary>
		CheckingForUpdatedRevision,
		/// <summary>
		/// This indicates that the RuleSessionPool or BackgroundUpdateRuleApplicationRunnable is retrieving a newer compiled rule application, or is
		/// about to do so upon completing its current task.
		/// </summary>
		CompilingRuleApplication,
		/// <summary>
		/// This indicates that the RuleSessionPool or BackgroundUpdateRuleApplicationRunnable has
		/// experienced an error and will not continue pool maintenance or checking for more recent rule applications.
		/// </summary>
		Error
	}
}
