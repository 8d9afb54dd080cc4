/*
 * Sort options for value lists; ValueListSortDirection puts None last, so its default value 0
 * means Ascending.
 */
namespace IxbeLix.Repository.ValueLists
{
	public enum ValueListSortMode
	{
		None,
		ValueColumnAsNumeric,
		ValueColumnAsText,
		ValueColumnAsDate,
		DisplayColumn,
		SortColumnAsNumeric,
		SortColumnAsText,
		SortColumnAsDate
	}

	public enum ValueListSortDirection
	{
		Ascending,
		Descending,
		None
	}
}
