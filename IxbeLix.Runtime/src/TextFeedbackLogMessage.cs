/*
 * A plain text log message whose description is fixed when it is created; it is also the base for
 * the messages that describe rule execution. It writes a single Description child element. ReadXml
 * restores a plain TextFeedbackLogMessage from it, so subclasses come back as this type with their
 * text but without their other fields.
 */
using System.Xml;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a single line of Validator feedback emitted to <see cref="IRulesLogger"/> for some textfeedback action.
    /// </summary>
    /// <seealso cref="IRulesLogger"/>
    /// <seealso cref="EngineSession"/>
    public class TextFeedbackLogMessage : LogMessage
    {
        internal TextFeedbackLogMessage(long messageId, string message)
            : base(messageId, message) {}

        internal TextFeedbackLogMessage(long messageId)
            : base(messageId) {}
        

        /// <summary>
        /// For text with no message number; the identifier is -1.
        /// </summary>
        internal TextFeedbackLogMessage(string message)
            : this(-1, message) {}

        /// <summary>
        /// Returns the stored text; subclasses override this to build their own.
        /// </summary>
        internal override string BuildDescription()
        {
            return Description;
        }

        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TextFeedbackLogMessage", NamespaceUris.Schema);
            writer.WriteElementString("Description", NamespaceUris.Schema, Description);
            writer.WriteEndElement();
        }

        internal static LogMessage ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            int startDepth = reader.Depth;

            string description = null;

            reader.Read();
            // Collects Description until the reader leaves the element. A missing Description
            // leaves the text null, and the identifier is 0.
            while (reader.Depth > startDepth)
            {
                reader.MoveToContent();
                if (reader.LocalName == "Description")
                {
                    description = reader.ReadElementContentAsString();
                }
                else
                {
                    reader.Skip();
                }
            }

            return new TextFeedbackLogMessage(0, description);
        }

        internal override LogMessageType MessageType
        {
            get { return LogMessageType.TextFeedback; }
        }
    }
}
