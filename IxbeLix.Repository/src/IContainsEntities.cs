namespace IxbeLix.Repository
{
	/// <summary>
	/// Indicates whether an object container entities.
	/// </summary>
	/// <remarks>
	/// This interface is used by classes and sub-classes of RuleElementsDef within a RuleSetDef.
	/// </remarks>
	public interface IContainsEntities : IRuleRepositoryDefBase, INamedGuid, IChild
	{
		/// <summary>
		/// Entities
		/// </summary>
		EntityDefCollection Entities { get; set; }
	}
}
