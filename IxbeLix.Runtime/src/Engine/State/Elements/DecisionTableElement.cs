using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    /// <summary>
    /// Executable element of a decision table. Besides the table's own result it keeps the result
    /// of each row from the last run, indexed by the zero-based row index; a row that was not
    /// evaluated has no result.
    /// </summary>
    internal class DecisionTableElement : ExecutableBooleanElement
    {
        private bool?[] _rowResults;

        public DecisionTableElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        /// <summary>
        /// Called at the start of each run of the table, so results of an earlier run are dropped.
        /// </summary>
        public void InitializeRowResults()
        {
            _rowResults = new bool?[((IDecisionTableInfo)_elementInfo).Rows.Count];
        }

        public void StoreRowResult(IDecisionTableRowInfo rowInfo, bool result)
        {
            if (_rowResults == null)
                InitializeRowResults();

            _rowResults[rowInfo.RowIndex] = result;
        }

        public bool? GetRowResult(int zeroBasedRowIndex)
        {
            return _rowResults?[zeroBasedRowIndex];
        }

        public override Element ToSdkElement(IElementContext context)
        {
            return new DecisionTableRuleElement(ContainerId, _elementInfo, context);
        }
    }
}
