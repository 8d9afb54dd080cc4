/*
 * Holds an immutable snapshot of the last refresh time and of the Guid and public revision current
 * at that refresh. The second constructor takes a new refresh time but carries over the id and
 * revision from previousMetadata, which must not be null.
 */
using System;

namespace IxbeLix.Runtime
{
	internal sealed class CatalogRuleApplicationMetadata
	{
		private readonly DateTime _lastRefreshUtc;
		private readonly Guid _latestRuleAppId;
		private readonly int _latestRuleAppPublicRevision;

		public CatalogRuleApplicationMetadata(DateTime lastRefreshUtc, Guid latestRuleAppId, int latestRuleAppPublicRevision)
		{
			_lastRefreshUtc = lastRefreshUtc;
			_latestRuleAppId = latestRuleAppId;
			_latestRuleAppPublicRevision = latestRuleAppPublicRevision;
		}

		public CatalogRuleApplicationMetadata(DateTime lastRefreshUtc, CatalogRuleApplicationMetadata previousMetadata)
		{
			_lastRefreshUtc = lastRefreshUtc;
			_latestRuleAppId = previousMetadata.LatestRuleAppId;
			_latestRuleAppPublicRevision = previousMetadata.LatestRuleAppPublicRevision;
		}

		public DateTime LastRefreshUtc
		{
			get { return _lastRefreshUtc; }
		}

		public Guid LatestRuleAppId
		{
			get { return _latestRuleAppId; }
		}

		public int LatestRuleAppPublicRevision
		{
			get { return _latestRuleAppPublicRevision; }
		}
	}
}
