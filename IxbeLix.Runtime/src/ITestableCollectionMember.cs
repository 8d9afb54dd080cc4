namespace IxbeLix.Runtime
{
	/// <summary>
	/// This provides a common interface for members of
	/// test page collections.  This allows us to share
	/// SmartTag code between collections of entities
	/// and entity fields.
	/// </summary>
	internal interface ITestableCollectionMember
	{
		/// <summary>
		/// The collection that this instance is a member of.
		/// </summary>
		ITestableCollection ParentCollection { get; }

		/// <summary>
		/// The index at which this member resides in its collection.
		/// </summary>
		int CollectionMemberIndex { get; }

		/// <summary>
		/// Retrieves and sets the value of this instance.
		/// </summary>
		ElementValue Value { get; set; }

		/// <summary>
		/// The RuleSession that this member is bound to.
		/// This can be null for collections that are not
		/// bound to a RuleSession.
		/// </summary>
		RuleSession RuleSession { get; }

		/// <summary>
		/// For entity collections, this returns the identifier for a contained entity.
		/// For field collections this returns the identifier for an entity that is the member's parent
		/// container.
		/// </summary>
		System.Guid ContainerId { get; }

		/// <summary>
		/// Returns true if members of this collection are entities that
		/// can be used in the regression tester.
		/// </summary>
		bool SupportsRegressionTester { get; }
	}
}
