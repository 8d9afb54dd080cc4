/*
 * Pass-through logic container that refers back to the exclusive rule value it is under.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IOptimizedExclusiveOtherwiseRulesInfo : IPassthruLogicContainerInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IOptimizedExclusiveRuleValueInfo UnderExclusiveRule { get; }
    }
}
