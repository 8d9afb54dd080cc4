namespace IxbeLix.Repository
{

	/// <summary>
	/// The IxbeLix Repository defines a set of error codes to assist the developer in identifying the source of the problem.  To view
	/// the associated message associated with the code, use the GetErrorMessage(RuleRepositoryErrorCode) method from the
	/// RepositoryStrings class.
	/// </summary>
	public enum RuleRepositoryErrorCode
	{
		/// <summary>
		/// An internal error has occurred.
		/// </summary>
		InternalError,

		/// <summary>
		/// The expected item was not found in the collection.
		/// </summary>
		ItemNotFoundInCollection,

		/// <summary>
		/// Expected the parent of the element to be set.  However, it was not.
		/// </summary>
		ParentPropertyNotSet,

		/// <summary>
		/// The element did not have a parent.
		/// </summary>
		NoParent,

		/// <summary>
		/// No parent entity was found.
		/// </summary>
		NoParentEntity,

		/// <summary>
		/// No parent rulesheet was found.
		/// </summary>
		NoParentRuleSet,

		/// <summary>
		/// Required parameter was blank or null.
		/// </summary>
		RequiredParamIsBlankOrNull,

		/// <summary>
		/// Could not move beyond the first rule.
		/// </summary>
		CantMovePastFirst,

		/// <summary>
		/// Could not move beyond the last rule.
		/// </summary>
		CantMovePastLast
	}
}
