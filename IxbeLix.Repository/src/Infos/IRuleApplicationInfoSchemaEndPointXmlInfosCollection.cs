namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the SchemaEndPointXmlInfo members.
    /// </summary>
    internal interface IRuleApplicationInfoSchemaEndPointXmlInfosCollection : IInfoCollection<ISchemaEndPointXmlInfo>
    {
    }
}
