/*
 * Lists the check-out, check-in and undo catalog operations, plus None.
 */
namespace IxbeLix.Repository.Client
{
	public enum CatalogOperation
	{
		None,
		CheckOut,
		CheckIn,
		UndoCheckOut
	}
}
