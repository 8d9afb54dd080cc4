/*
 * Fetches rule application data from a remote rule catalog and times each step into
 * CompileStatistics. Each public method opens a connection through the static
 * RuleCatalogConnectionFactory.CurrentFactory and resolves the requested version to a RuleAppRef.
 * It records the server time reported by the connection, and counts client time as the elapsed
 * total minus that server time. Catalog service exceptions are rethrown and all other failures are
 * wrapped as connection failures. The factory and the RefreshIntervalTimer clock are static hooks
 * that the nested disposable types replace for a scope and then reset to their defaults.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository;
using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Has no instance fields and only a private constructor, so the single Instance works only on
	/// its arguments and the static hooks.
	/// </summary>
	internal sealed class CatalogRuleApplicationManager
	{
		public static readonly CatalogRuleApplicationManager Instance = new CatalogRuleApplicationManager();

		private CatalogRuleApplicationManager()
		{
		}

		private static bool IsCatalogServiceException(Exception ex)
		{
			// && binds tighter than ||, so this is true for any IxbeLixCatalogException, or for a
			// RepositoryServiceException that is not a ServiceCommunicationException. The callers
			// rethrow these unchanged and wrap every other exception as a connection failure.
			return ex is IxbeLixCatalogException || ex is RepositoryServiceException && !(ex is ServiceCommunicationException);
		}

		/// <summary>
		/// Swaps the process-wide factory while this object lives. Dispose resets it to
		/// DefaultFactory rather than to the previous value, so nested scopes do not restore an
		/// outer custom factory.
		/// </summary>
		public class RuleCatalogConnectionFactory : IDisposable
		{
			private static readonly Func<CatalogRuleApplicationReference, TimeSpan, bool, bool, Guid, IRuleCatalogConnection> DefaultFactory = CreateCatalogConnection;
			public static Func<CatalogRuleApplicationReference, TimeSpan, bool, bool, Guid, IRuleCatalogConnection> CurrentFactory = DefaultFactory;

			public RuleCatalogConnectionFactory(Func<CatalogRuleApplicationReference, TimeSpan, bool, bool, Guid, IRuleCatalogConnection> customFactory)
			{
				CurrentFactory = customFactory;
			}

			public void Dispose()
			{
				CurrentFactory = DefaultFactory;
			}
		}

		/// <summary>
		/// Uses the same scoped-override pattern for the clock. The custom function should return
		/// UTC, because its result is subtracted from a UTC timestamp.
		/// </summary>
		public sealed class RefreshIntervalTimer : IDisposable
		{
			private static readonly Func<DateTime> DefaultGetUtcNow = () => DateTime.UtcNow;
			public static Func<DateTime> GetUtcNow = DefaultGetUtcNow;

			public RefreshIntervalTimer(Func<DateTime> customTimer)
			{
				CatalogRuleApplicationManager.RefreshIntervalTimer.GetUtcNow = customTimer;
			}

			public void Dispose()
			{
				CatalogRuleApplicationManager.RefreshIntervalTimer.GetUtcNow = DefaultGetUtcNow;
			}
		}

		/// <summary>
		/// Built-in credentials pass the username and password with
		/// RuleCatalogAuthenticationType.BuiltIn. SSO uses the other constructor, passing null and
		/// no username or password.
		/// </summary>
		private static IRuleCatalogConnection CreateCatalogConnection(CatalogRuleApplicationReference catalogRuleApp, TimeSpan connectionTimeout, bool backgroundCompileEnabled, bool backgroundCompileConfigured, Guid ruleSessionId)
		{
			if(!catalogRuleApp.Credentials.UseSSOAuthentication)
			{
				return new RuleCatalogConnection(catalogRuleApp.CatalogUri, connectionTimeout, catalogRuleApp.Credentials.Username, catalogRuleApp.Credentials.Password, RuleCatalogAuthenticationType.BuiltIn, backgroundCompileEnabled, backgroundCompileConfigured, ruleSessionId);
			}
			return new RuleCatalogConnection(catalogRuleApp.CatalogUri, connectionTimeout, null, backgroundCompileEnabled, backgroundCompileConfigured, ruleSessionId);
		}

		/// <summary>
		/// Checks the modes in order: latest, then explicit revision, then label. Each uses the
		/// descriptor's Id when present and its Name otherwise, so Revision 7 with no Id calls
		/// GetRuleAppRef(name, 7).
		/// </summary>
		private static RuleAppRef GetRuleApplicationVersionFromCatalog(CatalogRuleApplicationReference catalogRuleApp, IRuleCatalogConnection catalog, CompileStatistics stats)
		{
			return stats.RecordDuration(stats.CatalogRuleApplicationVersionCheckTime, () =>
			{
				if(catalogRuleApp.RuleApplicationVersion.IsLatestRevision)
				{
					return catalogRuleApp.RuleApplicationDescriptor.Id.HasValue
					       	? catalog.GetRuleAppRef(catalogRuleApp.RuleApplicationDescriptor.Id.Value)
					       	: catalog.GetRuleAppRef(catalogRuleApp.RuleApplicationDescriptor.Name);
				}
				if(catalogRuleApp.RuleApplicationVersion.Revision.HasValue)
				{
					return catalogRuleApp.RuleApplicationDescriptor.Id.HasValue
					       	? catalog.GetRuleAppRef(catalogRuleApp.RuleApplicationDescriptor.Id.Value, catalogRuleApp.RuleApplicationVersion.Revision.Value)
					       	: catalog.GetRuleAppRef(catalogRuleApp.RuleApplicationDescriptor.Name, catalogRuleApp.RuleApplicationVersion.Revision.Value);
				}
				return catalogRuleApp.RuleApplicationDescriptor.Id.HasValue
						? catalog.GetRuleAppRef(catalogRuleApp.RuleApplicationDescriptor.Id.Value, catalogRuleApp.RuleApplicationVersion.Label)
						: catalog.GetRuleAppRef(catalogRuleApp.RuleApplicationDescriptor.Name, catalogRuleApp.RuleApplicationVersion.Label);
			}, true);
		}

		/// <summary>
		/// Downloads by the resolved Guid and PublicRevision, so the definition matches the
		/// reference already looked up rather than whatever a label or latest points to now.
		/// </summary>
		private static RuleApplicationDef DownloadRuleApplicationFromCatalog(IRuleCatalogConnection catalog, RuleAppRef ruleAppRef, CompileStatistics stats)
		{
			return stats.RecordDuration(stats.CatalogRuleApplicationDownloadTime, () => catalog.GetSpecificRuleAppRevision(ruleAppRef.Guid, ruleAppRef.PublicRevision), true);
		}

		/// <summary>
		/// The boundary counts as expired. With a last refresh at 10:00 and a 5-minute interval,
		/// this gives false at 10:04:59 and true at 10:05:00.
		/// </summary>
		public bool RuleApplicationDefRefreshIntervalExpired(CatalogRefreshSettings refreshSettings, DateTime lastRefreshUtc)
		{
			return (RefreshIntervalTimer.GetUtcNow() - lastRefreshUtc) >= refreshSettings.RefreshInterval;
		}

		/// <summary>
		/// Reports whether the catalog's current Guid or PublicRevision differs from the caller's.
		/// The ref arguments are overwritten only on success, so on failure they keep the old
		/// values.
		/// </summary>
		public bool RuleApplicationVersionChangedInCatalog(CatalogRuleApplicationReference catalogRuleApplication, ref Guid latestRuleAppId, ref int latestRuleAppPublicRevision, CompileStatistics stats)
		{
			var totalTimeStarted = stats.Timer.UtcNow;
			var catalogServerTime = TimeSpan.Zero;
			RuleAppRef ruleAppRef;
			try
			{
				using(var catalog = RuleCatalogConnectionFactory.CurrentFactory(catalogRuleApplication, catalogRuleApplication.ConnectionTimeout, stats.IsBackgroundCompilation, catalogRuleApplication.EnableBackgroundCompilation, stats.SessionId))
				{
					ruleAppRef = GetRuleApplicationVersionFromCatalog(catalogRuleApplication, catalog, stats);
					if(catalog.ServiceAggExecStats != null)
					{
						// TimeSpan ticks are 100 ns, so multiplying by 10 counts each unit of
						// RunningTotalAll as one microsecond; for example, 2500 becomes 2.5 ms.
						catalogServerTime = new TimeSpan(catalog.ServiceAggExecStats.RunningTotalAll * 10);
						stats.CatalogTotalServerCallTime.Add(catalogServerTime);
					}
				}

				var result = (latestRuleAppId != ruleAppRef.Guid) || (latestRuleAppPublicRevision != ruleAppRef.PublicRevision);
				// Client time is the elapsed time minus server time, so 40 ms elapsed with 25 ms
				// of server time records 15 ms.
				stats.CatalogTotalClientCallTime.Add(stats.Timer.GetDuration(totalTimeStarted) - catalogServerTime);
				latestRuleAppId = ruleAppRef.Guid;
				latestRuleAppPublicRevision = ruleAppRef.PublicRevision;
				return result;
			}
			catch(Exception ex)
			{
				var totalTimeElapsed = stats.Timer.GetDuration(totalTimeStarted);
				stats.CatalogTotalClientCallTime.Add(totalTimeElapsed - catalogServerTime);
				if(IsCatalogServiceException(ex))
				{
					throw;
				}
				// Wraps the exception with the URI, the timeout and the elapsed seconds, and keeps
				// the original as the inner exception.
				throw IntegrationExceptionFactory.SDKCatalogConnectionFailure(
					catalogRuleApplication.CatalogUri.ToString(),
					catalogRuleApplication.ConnectionTimeout.TotalSeconds.ToString(),
					totalTimeElapsed.TotalSeconds.ToString(),
					ex.Message,
					ex);
			}
		}

		/// <summary>
		/// Uses one connection to resolve the version and a second to download it. Server time from
		/// both is summed before client time is recorded once.
		/// </summary>
		public RuleApplicationDef GetRuleApplicationDefFromCatalog(CatalogRuleApplicationReference catalogRuleApplication, CompileStatistics stats)
		{
			var totalTimeStarted = stats.Timer.UtcNow;
			var catalogServerTime = TimeSpan.Zero;
			var callTimeStarted = stats.Timer.UtcNow;
			try
			{
				RuleAppRef ruleAppRef;
				using (var catalog = RuleCatalogConnectionFactory.CurrentFactory(catalogRuleApplication, catalogRuleApplication.ConnectionTimeout, stats.IsBackgroundCompilation, catalogRuleApplication.EnableBackgroundCompilation, stats.SessionId))
				{
					// Reset after each connection is created, so a failure report measures only
					// the step in progress.
					callTimeStarted = stats.Timer.UtcNow;
					ruleAppRef = GetRuleApplicationVersionFromCatalog(catalogRuleApplication, catalog, stats);
					if(catalog.ServiceAggExecStats != null)
					{
						var tempCatalogServerTime = new TimeSpan(catalog.ServiceAggExecStats.RunningTotalAll * 10);
						stats.CatalogTotalServerCallTime.Add(tempCatalogServerTime);
						catalogServerTime = tempCatalogServerTime;
					}
				}

				RuleApplicationDef ruleAppDef;
				using (var catalog = RuleCatalogConnectionFactory.CurrentFactory(catalogRuleApplication, catalogRuleApplication.ConnectionTimeout, stats.IsBackgroundCompilation, catalogRuleApplication.EnableBackgroundCompilation, stats.SessionId))
				{
					callTimeStarted = stats.Timer.UtcNow;
					ruleAppDef = DownloadRuleApplicationFromCatalog(catalog, ruleAppRef, stats);
					if(catalog.ServiceAggExecStats != null)
					{
						var tempCatalogServerTime = new TimeSpan(catalog.ServiceAggExecStats.RunningTotalAll * 10);
						stats.CatalogTotalServerCallTime.Add(tempCatalogServerTime);
						// The first step assigned this value, so it now holds the sum of both
						// steps.
						catalogServerTime += tempCatalogServerTime;
					}
				}

				stats.CatalogTotalClientCallTime.Add(stats.Timer.GetDuration(totalTimeStarted) - catalogServerTime);
				return ruleAppDef;
			}
			catch(Exception ex)
			{
				stats.CatalogTotalClientCallTime.Add(stats.Timer.GetDuration(totalTimeStarted) - catalogServerTime);
				if(IsCatalogServiceException(ex))
				{
					throw;
				}
				// Unlike the version check, the reported seconds cover only the current step since
				// callTimeStarted, while recorded client time covers the whole call.
				throw IntegrationExceptionFactory.SDKCatalogConnectionFailure(
					catalogRuleApplication.CatalogUri.ToString(),
					catalogRuleApplication.ConnectionTimeout.TotalSeconds.ToString(),
					stats.Timer.GetDuration(callTimeStarted).TotalSeconds.ToString(),
					ex.Message,
					ex);
			}
		}
	}
}
