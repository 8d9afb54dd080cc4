namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Headers (RestOperationHeaderInfo members).
    /// </summary>
    internal interface IRestOperationInfoHeadersCollection : IInfoCollection<IRestOperationHeaderInfo>
    {
    }
}
