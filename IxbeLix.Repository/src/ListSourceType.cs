/*
 * Hidden single-member enum; Inline, value 0, is the only list source type.
 */
namespace IxbeLix.Repository
{
	using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ListSourceType
	{
		Inline =0
	}
}
