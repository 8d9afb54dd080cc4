/*
 * Records that a notification was fired or retracted, wrapping the Notification object itself. The
 * description is formatted on first read from the notification's message and type, with the
 * retracted or fired wording chosen by its active flag, and then cached. In XML, the notification
 * writes its own element inside a NotificationChangeLogMessage wrapper, and ReadXml passes that
 * child back to Notification.ReadXml.
 */
using System.Xml;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A log message regarding a notification change.
    /// </summary>
    public sealed class NotificationChangeLogMessage : LogMessage
    {
        private readonly Notification _notification;

        internal NotificationChangeLogMessage(long messageId, Notification notification)
            : base(messageId)
        {
            _notification = notification;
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
        /// Gets the notification associated with this log message.
        /// </summary>
        public Notification Notification
        {
            get { return _notification; }
        }

        internal override string BuildDescription()
        {
            // An inactive notification counts as retracted; an active one counts as fired.
            if (!_notification.IsActive)
                return string.Format(CommonMessages.SDKLogMessageNotificationRetracted, Notification.Message, Notification.Type);
            
            return string.Format(CommonMessages.SDKLogMessageNotificationFired, Notification.Message, Notification.Type);
        }

        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("NotificationChangeLogMessage", NamespaceUris.Schema);
            _notification.WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Scans children until the reader leaves the wrapper element. The last Notification child
        /// wins, and with none the message holds a null notification. The identifier is always 0.
        /// </summary>
        internal static LogMessage ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            int startDepth = reader.Depth;

            Notification notification = null;

            reader.Read();
            while (reader.Depth > startDepth)
            {
                reader.MoveToContent();

                if (reader.LocalName ==  "Notification")
                {
                    notification = Runtime.Notification.ReadXml(reader);
                }
                else
                {
                    reader.Skip();
                }
            }

            return new NotificationChangeLogMessage(0, notification);
        }

        internal override LogMessageType MessageType
        {
            get { return LogMessageType.NotificationChange; }
        }
    }
}
