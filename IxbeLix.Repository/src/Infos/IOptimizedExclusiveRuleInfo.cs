namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of OptimizedExclusiveRuleInfo; it adds nothing to IPassthruLogicContainerInfo.
    /// </summary>
    internal interface IOptimizedExclusiveRuleInfo : IPassthruLogicContainerInfo
    {
    }
}
