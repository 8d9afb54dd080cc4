namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Attachments (SendMailAttachmentInfo members).
    /// </summary>
    internal interface ISendMailActionInfoAttachmentsCollection : IInfoCollection<ISendMailAttachmentInfo>
    {
    }
}
