/*
 * Contract for a repository def that exposes a settable endpoint collection.
 */
using IxbeLix.Repository;

namespace IxbeLix.Repository.EndPoints
{
    public interface IContainsEndPoints : IRuleRepositoryDefBase
    {
        EndPointDefCollection EndPoints { get; set; }
    }
}
