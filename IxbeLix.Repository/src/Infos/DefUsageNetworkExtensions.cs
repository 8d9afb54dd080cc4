/*
 * Keeps three retired extension methods whose Obsolete attributes have error set to true, so any
 * call site fails to compile; if one is reached anyway, for example through reflection, its body
 * throws NotSupportedException.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    public static class DefUsageNetworkExtensions
    {
        [Obsolete("No longer supported.", true)]
        public static bool IsDependency(this DefUsageType type)
        {
            throw new NotSupportedException("No longer supported.");
        }

        [Obsolete("No longer supported. Use DefUsageNetwork.Create() instead.", true)]
        public static DefUsageNetwork GetDefUsageNetwork(this RuleApplicationDef ruleAppDef)
        {
            throw new NotSupportedException("No longer supported. Use DefUsageNetwork.Create() instead.");
        }

        /// <summary>
        /// The excludeDataElements argument is never read; this overload throws just like the
        /// others.
        /// </summary>
        [Obsolete("No longer supported. Use DefUsageNetwork.Create() instead.", true)]
        public static DefUsageNetwork GetDefUsageNetwork(this RuleApplicationDef ruleAppDef, bool excludeDataElements)
        {
            throw new NotSupportedException("No longer supported. Use DefUsageNetwork.Create() instead.");
        }
    }
}
