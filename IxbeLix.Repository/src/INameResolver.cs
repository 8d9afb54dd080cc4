/*
 * Internal contract resolving a definition from an array of names, starting at an index.
 */
namespace IxbeLix.Repository
{
	internal interface INameResolver
	{
		RuleRepositoryDefBase FindDef(string[] names, int startIndex);
	}
}
