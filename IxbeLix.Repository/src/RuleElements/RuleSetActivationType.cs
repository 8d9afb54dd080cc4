namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Chooses whether a rule set is identified by name or by instance.
	/// </summary>
	public enum RuleSetActivationType
	{
		/// <summary>
		/// Activation of rule set requires the rule set name as string.
		/// </summary>
		ByName,
		/// <summary>
		/// Activation of rule set requires the rule set reference instance.
		/// </summary>
		ByInstance
	}

}
