/*
 * Pairs a text with two row numbers; as a struct, each copy is independent of the others.
 */
namespace IxbeLix.Repository.ValueLists
{
	internal struct ValueListItemUniquenessEntry
	{
		internal string Text;
		internal int Row1;
		internal int Row2;
	}
}
