namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the CLRTypes (CLRTypeInfo members).
    /// </summary>
    internal interface IRuleApplicationInfoCLRTypesCollection : IInfoCollection<ICLRTypeInfo>
    {
    }
}
