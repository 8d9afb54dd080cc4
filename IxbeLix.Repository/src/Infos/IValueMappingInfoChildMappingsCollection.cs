namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ChildMappings (ValueMappingInfo members).
    /// </summary>
    internal interface IValueMappingInfoChildMappingsCollection : IInfoCollection<IValueMappingInfo>
    {
    }
}
