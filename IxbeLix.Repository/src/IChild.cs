namespace IxbeLix.Repository
{

	/// <summary>
	/// Every child is also a parent, so a tree of definitions can be walked in either direction
	/// through this one type.
	/// </summary>
	public interface IChild : IParent
	{
		/// <summary>
		/// The parent of this definition.
		/// </summary>
		RuleRepositoryDefBase Parent { get; }

		/// <summary>
		/// Sets the parent of this object.  This is an advanced task; only use if you know what you are doing.
		/// </summary>
		/// <param name="parent"></param>
		void SetParent(IParent parent);
	}
}
