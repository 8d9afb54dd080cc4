/*
 * Records that a rule, action or ruleset was executed, keeping the executable's metadata, its
 * container identifier and, for rules, an optional resulting value. On the first read of
 * Description, the text is chosen by which info interface the element implements and then cached.
 * XML writing is inherited from the text feedback message, so only that text is kept.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A log message regarding the execution of an element.
    /// </summary>
    internal sealed class ExecuteElementLogMessage : TextFeedbackLogMessage
    {
        private readonly IExecutableInfo _info;
        private readonly string _containerId;
        /// <summary>
        /// Null when the execution produced no rule value; the rule text then omits the value.
        /// </summary>
        private readonly bool? _value;
        

        public ExecuteElementLogMessage(long messageId, StateContainer container, IExecutableInfo elementInfo, bool? value)
            : base(messageId)
        {
            _info = elementInfo;
            _containerId = container.GetElementId();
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

        /// <summary>
        /// Checks run in order: the listed rule kinds first, then actions, then rulesets. An info
        /// matching none of them gives an empty string. That string is not null, so it is cached
        /// like any other description.
        /// </summary>
        internal override string BuildDescription()
        {
            if (_info is ISimpleRuleInfo ||
                _info is IExclusiveRuleInfo ||
                _info is IExclusiveRuleConditionInfo ||
                _info is IExclusiveRuleOtherwiseInfo ||
                _info is IWhileRuleInfo ||
                _info is IDecisionTableInfo ||
                _info is IOptimizedRuleInfo ||
                _info is IOptimizedExclusiveRuleInfo ||
                _info is IOptimizedExclusiveOtherwiseRulesInfo)
            {
                // With a value such as true, the rule-with-value format appends it after the path;
                // without one, only the path is shown.
                if (_value.HasValue)
                {
                    return string.Format(CommonMessages.SDKLogMessageRuleExecuteWithRuleValue,
                        ElementIdentifier.FormatValuePath(_containerId,
                            _info.RightHandElementId), _value);
                }
                return string.Format(CommonMessages.SDKLogMessageRuleExecute,
                                ElementIdentifier.FormatValuePath(_containerId,
                                                                _info.RightHandElementId));
            }
            if (_info is IActionInfo)
            {
                return string.Format(CommonMessages.SDKLogMessageActionExecute,
                                ElementIdentifier.FormatValuePath(_containerId,
                                                                _info.RightHandElementId));
            }
            if (_info is IRuleSetInfo)
            {
                return string.Format(CommonMessages.SDKLogMessageRulesetExecute,
                                ElementIdentifier.FormatValuePath(_containerId,
                                                                _info.RightHandElementId));
            }
            return string.Empty;
        }
    }
}
