namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the DefaultRules (LogicInfo members).
    /// </summary>
    internal interface IOptimizedExclusiveRuleValueInfoDefaultRulesCollection : IInfoCollection<ILogicInfo>
    {
    }
}
