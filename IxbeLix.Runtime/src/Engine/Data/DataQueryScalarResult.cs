/*
 * Holds the single row chosen as a query's scalar answer, plus any output parameters; the
 * one-argument constructor leaves the output parameters null.
 */
namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class DataQueryScalarResult : DataQueryResult
    {
        private readonly ValueAccessor _row;

        public DataQueryScalarResult(ValueAccessor row, ValueAccessor outputParameters)
          :base(outputParameters)
        {
            _row = row;
        }

        public DataQueryScalarResult(ValueAccessor row)
          : this(row, null) { }

        public ValueAccessor Row
        {
            get { return _row; }
        }
    }
}
