/*
 * Records the evaluation of one decision table row. It keeps the table's container identifier, the
 * table and row metadata, the row's boolean result, and the outcomes of the row conditions that
 * were actually evaluated. The description names the row by a path built from the table's
 * right-hand element identifier and a one-based row number, and it is formatted on first read and
 * then cached. XML writing is inherited from the text feedback message, so only that description
 * survives serialization.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A log message regarding a decision table row
    /// </summary>
    internal sealed class DecisionTableRowLogMessage : TextFeedbackLogMessage
    {
        private readonly string _containerId;
        private readonly IDecisionTableInfo _decisionTableInfo;
        private readonly IDecisionTableRowInfo _rowInfo;
        private readonly bool?[] _conditionResults;
        private readonly bool _value;

        public DecisionTableRowLogMessage(long messageId, DecisionTableElement decisionTableElement,
            IDecisionTableRowInfo rowInfo, bool[] conditionResults, int conditionsEvaluated, bool value)
            : base(messageId)
        {
            _containerId = decisionTableElement.Container.GetElementId();
            _decisionTableInfo = (IDecisionTableInfo) decisionTableElement.ElementInfo;
            _rowInfo = rowInfo;
            // Keeps the full length of conditionResults but copies only the first
            // conditionsEvaluated entries; the rest stay null to mark conditions that were not
            // evaluated. For example, 4 conditions with 2 evaluated give r0, r1, null, null.
            // conditionsEvaluated must not exceed the array length.
            _conditionResults = new bool?[conditionResults.Length];
            for (int i = 0; i < conditionsEvaluated; i++)
            {
                _conditionResults[i] = conditionResults[i];
            }
            _value = value;
        }

        /// <inheritdoc/>
        public override string Description
        {
            get
            {
                if (base.Description != null)
                {
                    return base.Description;
                }
                EnsureDescription();
                return base.Description;
            }
            internal set { base.Description = value; }
        }

        internal override string BuildDescription()
        {
            // RowIndex is zero-based, so the first row appears as Row1 under the table's
            // right-hand element identifier.
            string path =
                ElementIdentifier.FormatValuePath(_containerId,
                    string.Format("{0}/Row{1}", _decisionTableInfo.RightHandElementId, _rowInfo.RowIndex + 1));
            return string.Format(CommonMessages.SDKLogMessageRuleExecuteWithRuleValue, path, _value);
        }

        internal bool?[] ConditionResults { get { return _conditionResults; } }
    }
}
