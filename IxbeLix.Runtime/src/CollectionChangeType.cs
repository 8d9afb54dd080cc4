namespace IxbeLix.Runtime
{
	/// <summary>
	/// Enum representing the valid types of changes for a collection.
	/// </summary>
	public enum CollectionChangeType
	{
		/// <summary>
		/// A new member was added to the collection.
		/// </summary>
		Added = 1,

		/// <summary>
		/// A member was removed from the collection.
		/// </summary>
		Removed,

		/// <summary>
		/// A member was cleared from the collection.
		/// </summary>
		Cleared,

		/// <summary>
		/// The collection has been sorted.
		/// </summary>
		Sorted,

		/// <summary>
		/// A member of the collection has been modified.
		/// </summary>
		UserModified
	}
}
