/*
 * Finds the rule set that owns a value info by climbing its logical parent chain through any
 * nested value infos.
 */
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
    internal static class InfoUtils
    {
        public static IRuleSetInfo GetParentRuleSet(this IValueInfo info)
        {
            ILogicalContainerInfo container = info.LogicalParentContainer;
            while (container != null)
            {
                if (container is IRuleSetInfo)
                    return (IRuleSetInfo)container;

                if (container is IValueInfo)
                {
                    container = ((IValueInfo)container).LogicalParentContainer;
                    continue;
                }

                // Any container that is neither a rule set nor a value info stops the climb.
                return null;
            }

            return null;
        }

    }
}
