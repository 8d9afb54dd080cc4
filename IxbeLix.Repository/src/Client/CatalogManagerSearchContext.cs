/*
 * Adds nothing to SearchContext, so it keeps every search result.
 */
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Client
{
    public class CatalogManagerSearchContext : SearchContext
    {
        public CatalogManagerSearchContext()
        {
            
        }
    }
}
