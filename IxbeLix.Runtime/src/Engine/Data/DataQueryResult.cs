/*
 * Base for every query result: it holds the output parameter values, which can be null, and lets
 * any result be stored in the data query cache.
 */
using IxbeLix.Runtime.Engine.Data.Caching;

namespace IxbeLix.Runtime.Engine.Data
{
    internal abstract class DataQueryResult : IDataQueryCacheItem
    {
        private readonly ValueAccessor _outputParameters;

        protected DataQueryResult(ValueAccessor outputParameters)
        {
            _outputParameters = outputParameters;
        }

        public ValueAccessor OutputParameters
        {
            get { return _outputParameters; }
        }
    }
}
