/*
 * Wraps a list of send-mail attachment infos as a read-only collection exposed through the
 * attachments collection interface.
 */
namespace IxbeLix.Repository.Infos
{
    using System.Collections.Generic;

    internal class ReadOnlySendMailActionInfoAttachmentsCollection : ReadOnlyInfoCollection<ISendMailAttachmentInfo>, ISendMailActionInfoAttachmentsCollection
    {
        #region ctor
        internal ReadOnlySendMailActionInfoAttachmentsCollection(List<ISendMailAttachmentInfo> inner)
            : base(inner)
        {
        }
        #endregion
    }
}
