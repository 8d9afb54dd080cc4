/*
 * Base filter for search results; a subclass overrides IncludeSearchResult, and without an
 * override every def is kept.
 */
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Client
{
    public abstract class SearchContext
    {
        public SearchContext()
        {
            
        }

        public virtual bool IncludeSearchResult(DefInfo def)
        {
            return true;
        }
    }
}
