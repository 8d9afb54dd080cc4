#region Using Directives

using System.Collections.Generic;

#endregion

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Interface enabling custom RulePackage caching and expiration policy
	/// </summary>
	public interface IRuleApplicationCachePolicy
	{
		/// <summary>
		/// Specifies changes to the cache after a CompiledRuleApplication is loaded
		/// </summary>
		/// <param name="candidate">RuleAppReference of the newly opened CompiledRuleApplication</param>
		/// <param name="cachedItems">Aggregated set of all other opened <see cref="RuleApplicationReference" /> of the same CompiledRuleApplication type</param>
		/// <param name="itemsToExpire">Specifies a list containing <see cref="RuleApplicationReference" />The set of RulePackages to be retired, as specified by the strategy. This may include the candidate, or other packages.</param>
		/// <returns>True if a CompiledRuleApplication should be cached for reuse, otherwise; false.</returns>
		bool AllowCacheEntry(RuleApplicationReference candidate, IEnumerable<RuleApplicationReference> cachedItems, out IEnumerable<RuleApplicationReference> itemsToExpire);
	}
}
