/*
 * Contract for named, Guid-identified child definitions that hold a settable data element
 * collection.
 */
namespace IxbeLix.Repository
{
	public interface IContainsDataElements : IRuleRepositoryDefBase, INamedGuid, IChild
	{
		DataElementDefCollection DataElements { get; set; }
	}
}
