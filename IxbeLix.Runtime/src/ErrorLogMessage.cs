/*
 * Carries an error raised during rule execution, either as a live exception or as text plus an
 * error code read back from XML. For an EngineException, the runtime error code and the logical
 * execution stack come from the exception. Any other exception maps to UnclassifiedError and an
 * empty stack. The stack is turned into element identifiers once and cached, and its last entry
 * serves as the source element that ToString reports. The description is fixed at construction
 * rather than built lazily, and XML stores it with the stack entries and error code as child
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A log message regarding errors.
    /// </summary>
    public sealed class ErrorLogMessage : LogMessage
    {
        /// <summary>
        /// Cache for ExecutionStack; null until the first read.
        /// </summary>
        private string[] _executionStack;

        /// <summary>
        /// Takes the description from the exception's message, so exception must not be null.
        /// </summary>
        internal ErrorLogMessage(long messageId, Exception exception) : base(messageId)
        {
            Exception = exception;
            Description = exception.Message;
            RuntimeErrorCode = Exception is EngineException
                                                   ? ((EngineException)Exception).RuntimeErrorCode
                                                   : RuntimeErrorCode.UnclassifiedError;
        }

        /// <summary>
        /// Used for messages read from XML. No Exception object exists there, so Exception stays
        /// null and ExecutionStack is empty.
        /// </summary>
        internal ErrorLogMessage(long messageId, string exception, RuntimeErrorCode runtimeErrorCode) : base(messageId)
        {
            Description = exception;
            RuntimeErrorCode = runtimeErrorCode;
        }
 
        /// <inheritdoc/>
        public override string Description { get; internal set; }

        /// <summary>
        /// Gets the exception related to this log message.
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// Gets the execution stack for the exception at the time it was thrown.
        /// </summary>
        /// <remarks>
        /// Element identifiers are in the same order as the execution stack, with the last element identifier being
        /// the last to be executed.
        /// </remarks>
        public IEnumerable<string> ExecutionStack
        {
            get
            {
                // The array is built once; later reads return the same array.
                if (_executionStack != null)
                {
                    return _executionStack;
                }
                // Only EngineException carries a logical stack; each frame contributes its
                // ElementId, in stack order.
                var exception = Exception as EngineException;
                if (exception != null)
                {
                    _executionStack = exception.LogicalStack.Select(frame => frame.ElementId).ToArray();
                }
                else
                {
                    _executionStack = new string[0];
                }
                return _executionStack;
            }
        }

        /// <summary>
        /// Gets the runtime error code for the exception related to this log message.
        /// </summary>
        public RuntimeErrorCode RuntimeErrorCode { get; }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Names the source element when the stack gives one that is not blank; otherwise shows
            // only the description.
            string elementId = SourceElementId;
            if (!string.IsNullOrWhiteSpace(elementId))
            {
                return string.Format(CommonMessages.SDKLogMessageErrorWithElementId, elementId, Description);
            }
            return string.Format(CommonMessages.SDKLogMessageErrorOnly, Description);
        }

        /// <summary>
        /// Description is set in both constructors, so building just returns it.
        /// </summary>
        internal override string BuildDescription()
        {
            return Description;
        }

        /// <summary>
        /// Gets the source element identifier.
        /// </summary>
        /// <remarks>
        /// "Source" is defined as the inner most rule, action, ruleset, or entity.
        /// </remarks>
        public string SourceElementId
        {
            get
            {
                // The last entry is the innermost frame, following the ordering described on
                // ExecutionStack.
                IEnumerable<string> stack = ExecutionStack;
                if (stack == null || !stack.Any())
                {
                    return null;
                }
                return stack.Last();
            }
        }

        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ErrorLogMessage", NamespaceUris.Schema);
            writer.WriteAttributeString("MessageId", MessageId.ToString());

            // Writes one ExecutionStack child per frame. ReadXml skips these, so a message read
            // back has no stack.
            foreach (string stackElement in ExecutionStack)
            {
                writer.WriteElementString("ExecutionStack", NamespaceUris.Schema, stackElement);
            }

            writer.WriteElementString("Exception", NamespaceUris.Schema, Description);
            writer.WriteElementString("RuntimeErrorCode", NamespaceUris.Schema, RuntimeErrorCode.ToString());        
            writer.WriteEndElement();
        }

        internal static LogMessage ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            int startDepth = reader.Depth;

            // Read moves into the children. The loop runs while the reader is deeper than the
            // start element and stops at the end tag or at the next sibling.
            string messageId = reader.GetAttribute("MessageId");
            reader.Read();

            string description = null;
            string runtimeErrorCode = null;
            while (reader.Depth > startDepth)
            {

                reader.MoveToContent();
                if (reader.LocalName == "Exception")
                {
                    description = reader.ReadElementContentAsString();
                }
                else if (reader.LocalName == "RuntimeErrorCode")
                {
                    runtimeErrorCode = reader.ReadElementContentAsString();
                }
                else
                {
                    reader.Skip();
                }
            }

            // With no Exception child, null is returned. A missing or unknown error code becomes
            // the enum value 0, and a non-numeric MessageId becomes 0.
            if (description != null)
            {
                int result;
                var parsed = Enum.TryParse(runtimeErrorCode, out RuntimeErrorCode rte);
                return new
                    ErrorLogMessage(int.TryParse(messageId, out result) ? result : 0, description, parsed ? rte : new RuntimeErrorCode());
            }

            return null;
        }

        internal override LogMessageType MessageType
        {
            get { return LogMessageType.Error; }
        }
    }
}
