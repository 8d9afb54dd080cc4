namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// Indicates how a rule application (and dependent objects) should be locked on checkout
	/// </summary>
	public enum CheckoutType
	{
		/// <summary>
		/// An update of an object because its definition Revision has changed. This Revision
		/// change can result from SetMasterRuleAppForDef, in which another RuleApp is now updating the
		/// Revision of the def.
		/// </summary>
		RevisionRefresh = 1,
		/// <summary>
		/// Update of the object in which you are checking out a def instance that is flagged for refresh.
		/// You are explicitly states that you want to update to the latest Revision of a def.
		/// </summary>
		DefChange = 2,
	}
}
