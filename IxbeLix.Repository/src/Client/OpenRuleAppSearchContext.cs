/*
 * Keeps a search result only when it is the latest checked-in revision or a checked-out revision.
 */
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Client
{
    public class OpenRuleAppSearchContext : SearchContext
    {
        public OpenRuleAppSearchContext()
        {
            
        }

        public override bool IncludeSearchResult(DefInfo def)
        {
            return def.IsLatestCheckedInRevision || def.IsCheckedOutRevision;
        }
    }
}
