/*
 * Classifies a repository difference as Modified, Inserted or Deleted; Modified is 0.
 */
namespace IxbeLix.Repository.Differences
{
    public enum RuleRepositoryDifferenceType
    {
        Modified,
        Inserted,
        Deleted
    }
}
