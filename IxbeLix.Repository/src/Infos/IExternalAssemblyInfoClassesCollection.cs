namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Classes (ExternalClassInfo members).
    /// </summary>
    internal interface IExternalAssemblyInfoClassesCollection : IInfoCollection<IExternalClassInfo>
    {
    }
}
