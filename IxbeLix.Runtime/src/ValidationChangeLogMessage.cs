/*
 * Records a change in an element's validation state as the element identifier plus its list of
 * validation reasons. Validity is computed from the reasons rather than stored: the element is
 * valid when no reason is active, and the invalid message comes from the same list through
 * ValidationState. The description is formatted lazily and cached. XML stores the target as an
 * attribute and each reason as its own child element. ContainerId and InfoId are not written, so
 * they have defaults after reading.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using System.Xml;
using System;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A log message regarding a change in an element's validation state.
    /// </summary>
    /// <seealso cref="IRulesLogger"/>
    /// <seealso cref="EngineSession"/>
    public sealed class ValidationChangeLogMessage : LogMessage
    {
        internal ValidationChangeLogMessage(long messageId)
            : base(messageId) {}

        /// <summary>
        /// Keeps the reason list reference as passed. IsValid and Message are evaluated from it on
        /// every read, while Description is fixed once built.
        /// </summary>
        internal ValidationChangeLogMessage(long messageId, IStateElement target, List<ValidationReason> activeReasons)
            : base(messageId)
        {
            Target = target.GetElementId();
            Reasons = activeReasons;
            ContainerId = target.ContainerId;
            InfoId = target.InfoId;
        }

        /// <summary>
        /// Gets the validation reasons for the change.
        /// </summary>
        public List<ValidationReason> Reasons { get; private set; }

        /// <summary>
        /// Gets the message that describes the validation reasons.
        /// </summary>
        public string Message
        {
            get { return ValidationState.GetInvalidMessage(Reasons); }
        }

        /// <summary>
        /// Gets the element identifier for the element that was or was not validated.
        /// </summary>
        /// <seealso cref="ElementIdentifier"/>
        public string Target { get; private set; }

        /// <summary>
        /// Gets an indicator if the element was validated.
        /// </summary>
        public bool IsValid
        {
            // For example, two reasons with one active give false, and an empty list gives true.
            get { return !Reasons.Any(reason => reason.IsActive); }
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

        internal Guid ContainerId { get; set; }

        internal int InfoId { get; set; }

        /// <summary>
        /// The invalid format uses the target and the combined reason message; the valid format
        /// uses only the target.
        /// </summary>
        internal override string BuildDescription()
        {
            if (!IsValid)
            {
                return string.Format(CommonMessages.SDKLogMessageIsInvalid, Target, Message);
            }
            return string.Format(CommonMessages.SDKLogMessageIsValid, Target);
        }

        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ValidationChangeLogMessage", NamespaceUris.Schema);
            writer.WriteAttributeString("target", Target);

            foreach (ValidationReason reason in Reasons)
            {
                reason.WriteXml(writer);
            }

            writer.WriteEndElement();
        }

        internal static LogMessage ReadXml(XmlReader reader)
        {
            reader.MoveToContent();

            var message = new ValidationChangeLogMessage(0);
            message.Target = reader.GetAttribute("target");
            message.Reasons = new List<ValidationReason>();
            var depth = reader.Depth;
            // Read steps into the children; reasons are collected in document order, and any other
            // child is skipped.
            reader.Read();

            while (reader.Depth > depth)
            {
                reader.MoveToContent();
                if (reader.LocalName == "ValidationReason")
                {
                    message.Reasons.Add(ValidationReason.ReadXml(reader));
                }
                else
                {
                    reader.Skip();
                }
            }

            // After the loop the reader can sit on the wrapper's end tag; consuming it leaves the
            // reader past this message.
            reader.MoveToContent();
            if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "ValidationChangeLogMessage")
            {
                reader.Read();
            }
            return message;
        }

        internal override LogMessageType MessageType
        {
            get { return LogMessageType.ValidationChange; }
        }
    }
}
