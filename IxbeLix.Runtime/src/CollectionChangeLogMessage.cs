/*
 * Records an add, remove, clear, sort or user modification of a collection element, along with the
 * affected member's index and path when known and the collection's size after the change. A static
 * table of formatting delegates, indexed by the numeric value of CollectionChangeType, turns the
 * stored fields into description text the first time Description is read. WriteXml stores every
 * field as an attribute, including the internal container and info identifiers, and writes the
 * description as element text. ReadXml restores the fields from those attributes and leaves the
 * description to be formatted again when needed.
 */
using System;
using System.Xml;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// A log message regarding an operation performed on a collection.
    /// </summary>
    public sealed class CollectionChangeLogMessage : LogMessage
    {
        /// <summary>
        /// Sized to the number of CollectionChangeType members plus one and indexed by each
        /// member's numeric value; an index with no delegate assigned holds null.
        /// </summary>
        private static readonly Func<string, int?, int, string>[] Descriptions =
            new Func<string, int?, int, string>[Enum.GetValues(typeof(CollectionChangeType)).Length + 1];

        /// <summary>
        /// Fills the description table once for the type. Each delegate receives the collection
        /// identifier, member index and count, but passes on only what its format needs: Cleared
        /// and Sorted use just the identifier, and UserModified also uses the count.
        /// </summary>
        static CollectionChangeLogMessage()
        {
            Descriptions[(int) CollectionChangeType.Added] = (collectionId, memberIndex, count) =>
                string.Format(CommonMessages.SDKLogMessageMemberAddedToCollection, memberIndex, collectionId);
            Descriptions[(int) CollectionChangeType.Removed] = (collectionId, memberIndex, count) =>
                string.Format(CommonMessages.SDKLogMessageMemberRemovedFromCollection, memberIndex, collectionId);
            Descriptions[(int) CollectionChangeType.Cleared] = (collectionId, memberIndex, count) =>
                string.Format(CommonMessages.SDKLogMessageCollectionCleared, collectionId);
            Descriptions[(int) CollectionChangeType.Sorted] = (collectionId, memberIndex, count) =>
                string.Format(CommonMessages.SDKLogMessageCollectionSorted, collectionId);
            Descriptions[(int) CollectionChangeType.UserModified] = (collectionId, memberIndex, count) =>
                string.Format(CommonMessages.SDKLogMessageCollectionUserModified, collectionId, count);
        }

        /// <summary>
        /// Used only by ReadXml; the message identifier is always 0.
        /// </summary>
        internal CollectionChangeLogMessage()
            : base(0) { }

        /// <summary>
        /// A null index means the affected member is unknown, and MemberId is then null too.
        /// Otherwise MemberId joins the collection path and the index through
        /// FormatCollectionMemberPath. count is the collection size after the change.
        /// </summary>
        internal CollectionChangeLogMessage(long messageId, CollectionElement collection, int? index,
                                            CollectionChangeType changeType, int count)
            : base(messageId)
        {
            CollectionId = collection.GetElementId();
            MemberId = index.HasValue ? ElementIdentifier.FormatCollectionMemberPath(CollectionId, index.Value) : null;
            MemberIndex = index;
            ChangeType = changeType;
            CollectionCount = count;
            CollectionContainerId = collection.ContainerId;
            CollectionInfoId = collection.InfoId;
        }

        /// <summary>
        /// Gets the fully qualified identifier of the collection member that was changed.
        /// </summary>
        public string MemberId { get; internal set; }

        /// <summary>
        /// Gets the identifier for the collection that was changed.
        /// </summary>
        public string CollectionId { get; private set; }

        /// <summary>
        /// Gets the index of the element that was changed, or <c>null</c> if the element was not known.
        /// </summary>
        public int? MemberIndex { get; internal set; }

        /// <summary>
        /// Gets an indicator for the type of change that occurred in the collection.
        /// </summary>
        public CollectionChangeType ChangeType { get; private set; }

        /// <summary>
        /// Gets the numbers of items within the collection after the change occurred.
        /// </summary>
        public int CollectionCount { get; private set; }

        internal Guid CollectionContainerId { get; private set; }

        internal int CollectionInfoId { get; private set; }

        /// <inheritdoc/>
        public override string Description
        {
            // Returns the cached text, or builds and caches it on the first read through
            // EnsureDescription.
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
        /// Applies the delegate stored for ChangeType. For example, Removed with MemberIndex 3 on
        /// collection C passes 3 and C, in that order, to the removed-member format.
        /// </summary>
        internal override string BuildDescription()
        {
            return Descriptions[(int)ChangeType](CollectionId, MemberIndex, CollectionCount);
        }

        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("CollectionChangeLogMessage", NamespaceUris.Schema);
            writer.WriteAttributeString("collectionId", CollectionId);
            writer.WriteAttributeString("changeType", ChangeType.ToString());
            // memberIndex is written only when known. ReadXml can then tell an unknown index
            // (attribute absent) apart from index 0.
            if (MemberIndex.HasValue)
            {
                writer.WriteAttributeString("memberIndex", XmlConvert.ToString(MemberIndex.Value));
            }
            // A null MemberId is written as an empty attribute value, so after reading back
            // MemberId is empty rather than null.
            writer.WriteAttributeString("memberId", MemberId);
            writer.WriteAttributeString("collectionCount", XmlConvert.ToString(CollectionCount));

            // These internal identifiers are persisted so that ReadXml can restore
            // CollectionContainerId and CollectionInfoId.
            writer.WriteAttributeString("collectionContainerId", CollectionContainerId.ToString());
            writer.WriteAttributeString("collectionInfoId", CollectionInfoId.ToString());
            writer.WriteString(Description);
            writer.WriteEndElement();
        }

        internal static LogMessage ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            // Each attribute has a fallback when missing or malformed. An unknown changeType
            // becomes Added. A memberIndex that is present but not an integer becomes 0 rather
            // than null. A bad collectionCount becomes 0.
            var result = new CollectionChangeLogMessage
            {
                CollectionId = reader.GetAttribute("collectionId"),
                ChangeType =
                    Enum.TryParse(reader.GetAttribute("changeType"), out CollectionChangeType changeType)
                        ? changeType
                        : CollectionChangeType.Added,
                MemberIndex = string.IsNullOrEmpty(reader.GetAttribute("memberIndex"))
                                        ? new int?()
                                        : new int?(int.TryParse(reader.GetAttribute("memberIndex"), out int memberIndex) ? memberIndex : 0),
                MemberId = reader.GetAttribute("memberId"),
                CollectionCount = int.TryParse(reader.GetAttribute("collectionCount"), out int collectionCount) ? collectionCount : 0,
            };
            result.MemberId = reader.GetAttribute("memberId");
            result.CollectionCount = int.TryParse(reader.GetAttribute("collectionCount"), out int reparsedCollectionCount) ? reparsedCollectionCount : 0;
            // On failure TryParse sets its out value to the default, so bad or missing attributes
            // leave 0 and Guid.Empty.
            Guid collectionContainerId = Guid.Empty;
            int collectionInfoId = 0;

            int.TryParse(reader.GetAttribute("collectionInfoId"), out collectionInfoId);
            Guid.TryParse(reader.GetAttribute("collectionContainerId"), out collectionContainerId);

            result.CollectionContainerId = collectionContainerId;
            result.CollectionInfoId = collectionInfoId;
            // Skip consumes the element and its description text; the description is formatted
            // again later from the restored fields.
            reader.Skip();
            return result;
        }

        internal override LogMessageType MessageType
        {
            get { return LogMessageType.CollectionChange; }
        }
    }
}
