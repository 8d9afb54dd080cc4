/*
 * Carries the integer return value of a query that is run for its effect, together with the output
 * parameters held by the DataQueryResult base.
 */
using IxbeLix.Runtime.Engine.Data.Caching;

namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class DataQueryExecuteResult : DataQueryResult
    {
        private readonly int _returnValue;

        public DataQueryExecuteResult(int returnValue, ValueAccessor outputParameters)
            : base(outputParameters)
        {
            _returnValue = returnValue;
        }

        public int ReturnValue
        {
            get { return _returnValue; }
        }
    }
}
