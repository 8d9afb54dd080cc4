namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of VariableInfo; it adds nothing to ILogicInfo.
    /// </summary>
    internal interface IVariableInfo : ILogicInfo
    {
    }
}
