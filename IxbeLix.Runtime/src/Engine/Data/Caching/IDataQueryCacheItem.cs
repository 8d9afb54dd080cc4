/*
 * An empty, non-abstract class with only a public parameterless constructor.
 */
namespace IxbeLix.Runtime.Engine.Data.Caching
{
    internal class IDataQueryCacheItem
    {
        public IDataQueryCacheItem()
        {
        }
    }
}
