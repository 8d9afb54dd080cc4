namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Methods (ExternalMethodInfo members).
    /// </summary>
    internal interface IExternalClassInfoMethodsCollection : IInfoCollection<IExternalMethodInfo>
    {
    }
}
