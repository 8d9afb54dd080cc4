/*
 * Chooses whether a scalar result takes the first row or expects exactly one.
 */
namespace IxbeLix.Runtime.Engine.Data
{
	internal enum ScalarResultRowsBehavior
	{
		TakeFirstRow = 1,
		ExpectOnlyOneRow = 2
	}
}
