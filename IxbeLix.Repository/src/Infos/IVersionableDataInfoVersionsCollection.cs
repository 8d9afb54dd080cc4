namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the DataVersionInfo members.
    /// </summary>
    internal interface IVersionableDataInfoVersionsCollection : IInfoCollection<IDataVersionInfo>
    {
    }
}
