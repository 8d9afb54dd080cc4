/*
 * Walks rule sets chosen by the same kinds of options as the collector, using the given context
 * directly as the search context, and hands each rule of each rule set to a predicate. Visit
 * returns what the base walk returns for this handler.
 */
using System;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Utilities
{
    internal sealed class RuleVisitor : RuleCollectorBase
    {
        public RuleVisitor(RuleRepositoryDefBase context,
                           bool includeEntityRuleSets, bool includeFieldRuleSets, bool includeCollectionRuleSets, bool includeComplexRuleSets, bool includeIndependentRuleSets,
                           bool includeExplicit, bool includeAuto, bool excludeInactive, bool excludeEntityChildFields)
            : base(context, new Options(
                        context, includeEntityRuleSets, includeFieldRuleSets, includeCollectionRuleSets, includeComplexRuleSets, includeIndependentRuleSets,
                        includeExplicit, includeAuto, excludeInactive, excludeEntityChildFields))
        { }

        public bool Visit(Predicate<RuleElementDef> onVisitRule)
        {
            CollectRuleSetHandler onCollectRuleSet = (ruleSetDef, options, pathElements, isContextRuleSet) => 
                VisitChildRules(ruleSetDef.Rules, onVisitRule);

            return CollectInternal(_options, onCollectRuleSet);
        }

        private static bool VisitChildRules(RuleElementDefCollection rules, Predicate<RuleElementDef> onVisitRule)
        {
            // Rules are visited in collection order; the first false from the predicate stops this
            // rule set and returns false, and an empty collection returns true.
            for (var i = 0; i < rules.Count; ++i)
            {
                if (!onVisitRule(rules[i]))
                    return false;
            }
            return true;
        }
    }
}
