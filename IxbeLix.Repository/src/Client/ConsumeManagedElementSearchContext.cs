/*
 * Filters search results for consuming shared elements, keeping only defs that are not deprecated
 * and are shareable. It also answers whether a def already exists in the current rule app by
 * passing the def's GUID to a caller-supplied delegate.
 */
using System;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Client
{
    public class ConsumeManagedElementSearchContext : SearchContext
    {
        private DefExistsDelegate _defExists;
        private ManagedElementFilterType _elementType;

        public ConsumeManagedElementSearchContext(DefExistsDelegate defExists, ManagedElementFilterType elementType)
        {
            _defExists = defExists;
            _elementType = elementType;
        }

        public bool ElementExistsInCurrentRuleApp(Def def)
        {
            // Only def.Guid reaches the delegate, so the delegate alone decides what counts as
            // existing; a null def throws NullReferenceException.
            return _defExists(def.Guid);
        }

        public ManagedElementFilterType TypeFilter
        {
            get  { return _elementType; }
        }

        public override bool IncludeSearchResult(DefInfo def)
        {
            return !def.IsDeprecated && def.IsShareable;
        }
    }
}
