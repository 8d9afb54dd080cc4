namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ResultMappings (ValueMappingInfo members).
    /// </summary>
    internal interface IExecuteWebServiceActionInfoResultMappingsCollection : IInfoCollection<IValueMappingInfo>
    {
    }
}
