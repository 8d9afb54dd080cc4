/*
 * Base for every log message. It holds the message identifier and a description string that
 * subclasses either set up front or build on demand through BuildDescription and
 * EnsureDescription. Each subclass writes itself as one XML element, and ReadXmlBase dispatches on
 * that element's local name to the matching subclass reader. MessageType reports each subclass's
 * category.
 */
using System.Xml;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A base class for all log messages that are emitted to <see cref="IRulesLogger"/>.
    /// </summary>
    /// <seealso cref="IRulesLogger"/>
    /// <seealso cref="EngineSession"/>
    public abstract class LogMessage
    {
        /// <summary>
        /// Backing store that subclasses reach through base.Description. For lazily described
        /// messages, null means the text has not been built yet.
        /// </summary>
        private string _description;

        internal LogMessage(long messageId)
        {
            MessageId = messageId;
        }

        internal LogMessage(long messageId, string description)
        {
            MessageId = messageId;
            _description = description;
        }

        internal long MessageId { get; }

        /// <summary>
        /// Gets the description of this log message.
        /// </summary>
        public virtual string Description
        {
            get => _description;
            internal set => _description = value;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Overwrites any current description with a freshly built one. The lazy subclasses call
        /// this only when the stored value is null.
        /// </summary>
        internal void EnsureDescription()
        {
            _description = BuildDescription();
        }

        internal abstract string BuildDescription();
        internal abstract void WriteXml(XmlWriter writer);

        /// <summary>
        /// Unknown element names are skipped whole and give null. The decision table and execute
        /// element messages have no case here, because they write themselves as
        /// TextFeedbackLogMessage.
        /// </summary>
        internal static LogMessage ReadXmlBase(XmlReader reader)
        {
            reader.MoveToContent();
            switch (reader.LocalName)
            {
                case "ActivationChangeLogMessage":
                    return ActivationChangeLogMessage.ReadXml(reader);
                case "CollectionChangeLogMessage":
                    return CollectionChangeLogMessage.ReadXml(reader);
                case "ErrorLogMessage":
                    return ErrorLogMessage.ReadXml(reader);
                case "NotificationChangeLogMessage":
                    return NotificationChangeLogMessage.ReadXml(reader);
                case "TextFeedbackLogMessage":
                    return TextFeedbackLogMessage.ReadXml(reader);
                case "ValidationChangeLogMessage":
                    return ValidationChangeLogMessage.ReadXml(reader);
                case "ValueChangeLogMessage":
                    return ValueChangeLogMessage.ReadXml(reader);
                default:
                    reader.Skip();
                    return null;
            }
        }

        /// <summary>
        /// Categories returned by MessageType; ValueChangeLogMessage maps to RuleValueChange or
        /// StateValueChange depending on its change kind.
        /// </summary>
        internal enum LogMessageType
        {
            TextFeedback,
            StateValueChange,
            CollectionChange,
            RuleValueChange,
            ActivationChange,
            NotificationChange,
            ValidationChange,
            Error
        }

        internal abstract LogMessageType MessageType { get; }
    }
}
