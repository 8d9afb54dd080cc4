/*
 * Records that a decision table's set-value action ran, holding the container identifier taken at
 * construction along with the table and action metadata. The description is built on the first
 * read of Description and then cached. It names the action by a path made of the table's
 * right-hand element identifier followed by the action name within the container. XML writing is
 * inherited from the text feedback message, so only the description text is kept.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A log message regarding a Decision Table SetValue Action Execution
    /// </summary>
    internal sealed class DecisionTableSetValueActionLogMessage : TextFeedbackLogMessage
    {
        readonly string _containerId;
        readonly IDecisionTableActionInfo _actionInfo;
        readonly IDecisionTableInfo _decisionTableInfo;

        public DecisionTableSetValueActionLogMessage(long messageId, StateContainer container, IDecisionTableInfo decisionTableInfo,
                                                     IDecisionTableActionInfo actionInfo)
            : base(messageId)
        {
            _containerId = container.GetElementId();
            _actionInfo = actionInfo;
            _decisionTableInfo = decisionTableInfo;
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
        /// For example, right-hand identifier T and action name A give the value path for T/A
        /// inside the container.
        /// </summary>
        internal override string BuildDescription()
        {
            string path =
                ElementIdentifier.FormatValuePath(_containerId,
                    string.Format("{0}/{1}", _decisionTableInfo.RightHandElementId, _actionInfo.Name));

            return string.Format(CommonMessages.SDKLogMessageActionExecute, path);
        }
    }
}
