/*
 * Holds a send-mail action's attachment infos and caches a read-only wrapper around them. The
 * wrapper is built on first access to ReadOnly and dropped whenever the collection changes, so the
 * next access rebuilds it from the current members.
 */
namespace IxbeLix.Repository.Infos
{
    internal class SendMailActionInfoAttachmentsCollection : InfoCollection<SendMailAttachmentInfo, ISendMailAttachmentInfo>
    {
        private ReadOnlySendMailActionInfoAttachmentsCollection _readOnlyCopy;

        #region ctor
        public SendMailActionInfoAttachmentsCollection(SendMailActionInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            SendMailActionInfo = parentInfo;
        }
        #endregion

        #region Public Properties
        public SendMailActionInfo SendMailActionInfo { get; private set; }

        public ReadOnlySendMailActionInfoAttachmentsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlySendMailActionInfoAttachmentsCollection(ToReadOnlyList());
                }

                return _readOnlyCopy;
            }
        }
        #endregion

        #region Protected Methods
        protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
        {
            // Set on every change event, whatever kind of change it is.
            SendMailActionInfo.Attachments_HasMembers = true;

            // Clearing the cache makes the next ReadOnly access rebuild the wrapper.
            _readOnlyCopy = null;

            // Let base class do its business
            base._onCollectionChanged(e);
        }
        #endregion
    }
}
