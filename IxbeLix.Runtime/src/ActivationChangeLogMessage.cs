/*
 * Records that a ruleset became active or inactive, keeping its category, its element identifier
 * and its container and info identifiers as they were when the message was made. The description
 * is not built in the constructor; it is formatted on the first read of Description and then
 * cached in the base class. The message round-trips through XML as one element, with category,
 * ruleset identifier and active flag as attributes and the description as text. ContainerId and
 * InfoId are not written, so a message read back from XML has their default values.
 */
using System;
using System.Xml;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A log message regarding a ruleset's activation.
    /// </summary>
    public sealed class ActivationChangeLogMessage : LogMessage
    {
        /// <summary>
        /// Used only by ReadXml, which fills the properties from attributes; the message identifier
        /// is always 0.
        /// </summary>
        internal ActivationChangeLogMessage()
            : base(0) {}

        /// <summary>
        /// Copies the ruleset's identifiers when the change is logged. The description is left
        /// unset here and built on demand.
        /// </summary>
        internal ActivationChangeLogMessage(long messageId, IStateElement ruleSet, bool isActive, string category)
            : base(messageId)
        {
            ContainerId = ruleSet.ContainerId;
            InfoId = ruleSet.InfoId;
            RuleSetId = ruleSet.GetElementId();
            Category = category;
            IsActive = isActive;
        }

        internal Guid ContainerId { get; set; }

        internal int InfoId { get; set; }

        /// <summary>
        /// Gets the category of the ruleset that changed activation.
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// Gets the element identifier for the ruleset that changed activation.
        /// </summary>
        public string RuleSetId { get; private set; }

        /// <summary>
        /// Gets an indicator if the ruleset is now active.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <inheritdoc/>
        public override string Description
        {
            // Returns the cached text when present. Otherwise EnsureDescription runs
            // BuildDescription, whose assignment stores the text, so later reads skip rebuilding.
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
        /// Picks the activated or deactivated format by IsActive and inserts RuleSetId. The
        /// assignment to base.Description also caches the result.
        /// </summary>
        internal override string BuildDescription()
        {
            return
                base.Description =
                    IsActive
                        ? string.Format(CommonMessages.SDKLogMessageRulesetActivated, RuleSetId)
                        : string.Format(CommonMessages.SDKLogMessageRulesetDeactivated, RuleSetId);
        }

        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ActivationChangeLogMessage", NamespaceUris.Schema);
            writer.WriteAttributeString("category", Category);
            writer.WriteAttributeString("ruleSetId", RuleSetId);
            writer.WriteAttributeString("isActive", XmlConvert.ToString(IsActive));
            writer.WriteString(Description); // Optional, so won't bother with element.
            writer.WriteEndElement();
        }

        internal static LogMessage ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            // A missing or unparseable isActive attribute gives false, because TryParse fails and
            // the && short-circuits. A missing category or ruleSetId stays null.
            var message = new ActivationChangeLogMessage
            {
                Category = reader.GetAttribute("category"),
                RuleSetId = reader.GetAttribute("ruleSetId"),
                IsActive = bool.TryParse(reader.GetAttribute("isActive"), out bool isActive) && isActive,
            };
            // A null Category is written as an empty attribute value, so an empty category is
            // mapped back to null after a round trip.
            if (message.Category == string.Empty)
            {
                message.Category = null;
            }
            // Skip moves past the whole element, including its text; the description is rebuilt
            // from the attributes on demand rather than read.
            reader.Skip();
            return message;
        }

        internal override LogMessageType MessageType
        {
            get { return LogMessageType.ActivationChange; }
        }
    }
}
