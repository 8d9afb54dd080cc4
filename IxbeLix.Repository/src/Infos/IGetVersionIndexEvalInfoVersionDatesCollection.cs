namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the VersionDates (VersionInfo members).
    /// </summary>
    internal interface IGetVersionIndexEvalInfoVersionDatesCollection : IInfoCollection<IVersionInfo>
    {
    }
}
