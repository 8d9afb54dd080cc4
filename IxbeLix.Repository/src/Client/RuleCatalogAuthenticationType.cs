namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// Describes the kind of user association strategy is being used in the associate rule
	/// catalog.  Used for display purposes.
	/// </summary>
	public enum RuleCatalogAuthenticationType
	{
		/// <summary>
		/// Indicates the Rule Catalog is using the built-in IxbeLix Default 
		/// authentication.
		/// </summary>
		BuiltIn = 0,

		/// <summary>
		/// Indicates the Rule Catalog is using the Windows Authenticaion strategy
		/// for autheciation.
		/// </summary>
		SingleSignOn,

		/// <summary>
		/// Indicates the Rule Catalog is associated with a Rule Services endpoint.
		/// </summary>
		CentralizedAuthentication
	}
}
