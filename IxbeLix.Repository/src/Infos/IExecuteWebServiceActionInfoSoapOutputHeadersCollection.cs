namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the SoapOutputHeaders (ValueMappingInfo members).
    /// </summary>
    internal interface IExecuteWebServiceActionInfoSoapOutputHeadersCollection : IInfoCollection<IValueMappingInfo>
    {
    }
}
