namespace IxbeLix.Repository
{
	/// <summary>
	/// Helpers for <see cref="CatalogState"/>.
	/// </summary>
	public static class CatalogStateExtensions
	{
		/// <summary>
		/// Tells whether a definition in this state may not be changed locally: it is checked in, or
		/// checked out by another user.
		/// </summary>
		public static bool IsReadOnly(this CatalogState catalogState)
		{
			return catalogState == CatalogState.CheckedIn || catalogState == CatalogState.CheckedOutByOtherUsers;
		}
	}
}
