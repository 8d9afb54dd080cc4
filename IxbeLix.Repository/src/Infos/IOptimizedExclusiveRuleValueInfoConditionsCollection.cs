namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the Conditions (OptimizedRuleInfo members).
    /// </summary>
    internal interface IOptimizedExclusiveRuleValueInfoConditionsCollection : IInfoCollection<IOptimizedRuleInfo>
    {
    }
}
