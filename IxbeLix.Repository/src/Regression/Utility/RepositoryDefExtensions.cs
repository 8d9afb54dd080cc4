/*
 * Walks up the Parent chain from a def and returns the first def, itself included, that is a V, or
 * null once it passes the root.
 */
namespace IxbeLix.Repository.Regression.Utility
{
    internal static class RepositoryDefExtensions
    {
        public static V GetAncestor<V>(this RuleRepositoryDefBase def) where V : class
        {
            if(def as V != null)
            {
                return (def as V);
            }

            if (def.Parent == null)
            {
                return null;
            }

            return GetAncestor<V>(def.Parent);
        }
    }
}
