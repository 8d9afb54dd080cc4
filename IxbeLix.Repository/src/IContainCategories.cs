/*
 * Internal contract for definitions that expose a read-only category collection.
 */
namespace IxbeLix.Repository
{
	internal interface IContainCategories
	{
		CategoryDefCollection Categories { get; }
	}
}
