namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the SoapInputHeaders (ValueMappingInfo members).
    /// </summary>
    internal interface IExecuteWebServiceActionInfoSoapInputHeadersCollection : IInfoCollection<IValueMappingInfo>
    {
    }
}
