using System;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// The container class of statistics shared across all instances of rule sessions for compilations in the cache,
	/// given the user specified target platform and compile options.
	/// </summary>
	public sealed class RuleApplicationStatistics
	{
		/// <summary>
		/// Statistics are not stored here; each read asks the cache, so the values reset when the
		/// entry is removed or replaced.
		/// </summary>
		private readonly RuleApplicationReference _ruleAppRef;

        internal RuleApplicationStatistics(RuleApplicationReference ruleAppRef)
        {
            _ruleAppRef = ruleAppRef;
        }

        /// <summary>
		/// Gets the amount of time the metadata compile took.
		/// </summary>
		public TimeSpan MetadataCompileTime
		{
			get
			{
				// Returns zero when the reference is not cached.
				return RuleApplicationCache.Instance.GetMetadataCompileTime(_ruleAppRef);
			}
		}

		/// <summary>
		/// Gets the amount of time the function compilation stage process took.
		/// </summary>
		public TimeSpan GetFunctionCompileTime(CompileSettings settings)
		{
			return RuleApplicationCache.Instance.GetFunctionCompileTime(_ruleAppRef, settings);
		}
	}
}
