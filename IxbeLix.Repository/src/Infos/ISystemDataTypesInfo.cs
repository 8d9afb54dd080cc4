namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of SystemDataTypesInfo; it adds nothing to IInfo.
    /// </summary>
    internal interface ISystemDataTypesInfo : IInfo
    {
    }
}
