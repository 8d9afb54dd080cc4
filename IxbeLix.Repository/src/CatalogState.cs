/*
 * Check-out states of a catalog item, values 0 to 4, hidden from IntelliSense.
 */
namespace IxbeLix.Repository
{
	using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum CatalogState
	{
		None = 0,
		CheckedOut = 1,
		CheckedIn = 2,
		Added = 3,
		CheckedOutByOtherUsers = 4,
	}
}
