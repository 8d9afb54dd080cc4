/*
 * Variable-style logic with conditions, an otherwise container and default rules, each collection
 * with a has-members flag. The otherwise container refers back here through UnderExclusiveRule, so
 * the two reference each other.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IOptimizedExclusiveRuleValueInfo : IVariableInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IOptimizedExclusiveRuleValueInfoConditionsCollection Conditions { get; }

        bool Conditions_HasMembers { get; }

        IOptimizedExclusiveOtherwiseRulesInfo Otherwise { get; }

        IOptimizedExclusiveRuleValueInfoDefaultRulesCollection DefaultRules { get; }

        bool DefaultRules_HasMembers { get; }
    }
}
