namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Udfs (UdfInfo members).
    /// </summary>
    internal interface IUdfLibraryInfoUdfsCollection : IInfoCollection<IUdfInfo>
    {
    }
}
