namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the UdfLibraries (UdfLibraryInfo members).
    /// </summary>
    internal interface IRuleApplicationInfoUdfLibrariesCollection : IInfoCollection<IUdfLibraryInfo>
    {
    }
}
