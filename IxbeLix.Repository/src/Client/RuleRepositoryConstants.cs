using System;

namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// Defaults of the catalog connection.
	/// </summary>
	internal static class RuleRepositoryConstants
	{
		/// <summary>
		/// Connection timeout used when none is given; one minute, as the catalog's connectionTimeout
		/// setting defaults to.
		/// </summary>
		public static readonly TimeSpan DefaultRepositoryConnTimeout = TimeSpan.FromMinutes(1);
	}
}
