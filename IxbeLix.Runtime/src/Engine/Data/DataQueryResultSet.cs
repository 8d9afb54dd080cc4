/*
 * Holds the rows a query returned, one value accessor per row, plus any output parameters; the
 * one-argument constructor leaves the output parameters null.
 */
namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class DataQueryResultSet : DataQueryResult
    {
        private readonly ValueAccessor[] _rows;

        public DataQueryResultSet(ValueAccessor[] rows, ValueAccessor outputParameters)
            : base(outputParameters)
        {
            _rows = rows;
        }

        public DataQueryResultSet(ValueAccessor[] rows) : this(rows, null) { }

        public ValueAccessor[] Rows
        {
            get { return _rows; }
        }
    }
}
