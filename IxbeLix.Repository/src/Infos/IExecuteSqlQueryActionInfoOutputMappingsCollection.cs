namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the OutputMappings (ValueMappingInfo members).
    /// </summary>
    internal interface IExecuteSqlQueryActionInfoOutputMappingsCollection : IInfoCollection<IValueMappingInfo>
    {
    }
}
