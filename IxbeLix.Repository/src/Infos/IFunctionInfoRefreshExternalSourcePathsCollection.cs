namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ExternalRefreshPathInfo members.
    /// </summary>
    internal interface IFunctionInfoRefreshExternalSourcePathsCollection : IInfoCollection<IExternalRefreshPathInfo>
    {
    }
}
