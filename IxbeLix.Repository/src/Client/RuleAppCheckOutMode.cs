namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// An enumeration that defines how a tool should treat a request to check-out data to a developer.
	/// </summary>
	public enum RuleAppCheckOutMode
	{
		/// <summary>
		/// Default value.  Check-out operations in the tool affect no repository data.
		/// </summary>
		None = 0,

		/// <summary>
		/// Check-out operations in the tool only check-out the rule app container.
		/// </summary>
		RuleAppContainer = 1,

		/// <summary>
		/// Check-out operations in the tool only check-out the rule app container and schema
		/// </summary>
		RuleAppContainerAndSchema = 2,

		/// <summary>
		/// Check-out operations in the tool check-out all data associated with the rule application, including
		/// the container, schema, and managed elements used by the rule application.
		/// </summary>
		CompleteRuleApplication = 3,
		/// <summary>
		/// The values below extend the list and do not form increasing scopes. Each selects a
		/// different combination of container, schema and managed elements.
		/// </summary>
		SchemaOnly = 4,
		/// <summary>
		/// This checks out managed elements without the container or schema.
		/// </summary>
		ManagedElementsOnly = 5,
		/// <summary>
		/// This checks out the container plus managed elements, leaving the schema alone.
		/// </summary>
		RuleAppContainerAndManagedElements = 6,
	}
}
