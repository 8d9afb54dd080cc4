namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Operations (WebServiceOperationInfo members).
    /// </summary>
    internal interface IWebServiceInfoOperationsCollection : IInfoCollection<IWebServiceOperationInfo>
    {
    }
}
