namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the EmbeddedSchemaInfos (WebServiceEmbeddedSchemaInfo members).
    /// </summary>
    internal interface IWebServiceInfoEmbeddedSchemaInfosCollection : IInfoCollection<IWebServiceEmbeddedSchemaInfo>
    {
    }
}
