namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the ExternalAssemblies (ExternalAssemblyInfo members).
    /// </summary>
    internal interface IRuleApplicationInfoExternalAssembliesCollection : IInfoCollection<IExternalAssemblyInfo>
    {
    }
}
