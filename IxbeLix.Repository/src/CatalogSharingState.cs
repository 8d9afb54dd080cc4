/*
 * Sharing states of a catalog, with explicit values 0 to 4, hidden from IntelliSense.
 */
namespace IxbeLix.Repository
{
	using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum CatalogSharingState
	{
		None = 0,
		Shared = 1,
		SharedAsMaster = 2,
		SharedByMaster = 3,
		SharedAsSchema = 4
	}
}
