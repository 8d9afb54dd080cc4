/*
 * Keeps per-session timing statistics up to date and formats the header text for the "running
 * total" reports. Compile and rule-execution results come in through the two Merge methods, and
 * each Merge method does nothing unless the log options ask for summary statistics. The static
 * Get…Report helpers add a header naming the operation that just ran, then append the body built
 * by GetRunningTotalAllReport. Load copies another instance's session id, request-id delegate and
 * every statistic holder onto this one.
 */
using System;
using System.Linq;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;

namespace IxbeLix.Runtime {
  public sealed partial class RuleSessionStatistics {
    /// <summary>
    /// Copies references, not sample data, for each ExecStatInfo and the catalog statistics. The
    /// readonly app-info and settings delegates keep the values given to this instance's
    /// constructor, and CurrentDataQueryCacheDepth keeps its own value.
    /// </summary>
    internal void Load(RuleSessionStatistics infoLogStatistics) {
      SessionId = infoLogStatistics.SessionId;
      _getRequestId = infoLogStatistics._getRequestId;
      MetadataCompileTime = infoLogStatistics.MetadataCompileTime;
      FunctionCompileTime = infoLogStatistics.FunctionCompileTime;
      CreateEntityTime = infoLogStatistics.CreateEntityTime;
      CreateDecisionTime = infoLogStatistics.CreateDecisionTime;
      RuleExecutionTime = infoLogStatistics.RuleExecutionTime;
      BoundStateRefreshTime = infoLogStatistics.BoundStateRefreshTime;
      ExternalDataQueryCallTime = infoLogStatistics.ExternalDataQueryCallTime;
      ExternalWebServiceCallTime = infoLogStatistics.ExternalWebServiceCallTime;
      ExternalWorkflowCallTime = infoLogStatistics.ExternalWorkflowCallTime;
      ExternalMethodCallTime = infoLogStatistics.ExternalMethodCallTime;
      ExternalSmtpCallTime = infoLogStatistics.ExternalSmtpCallTime;
      GetEntityXmlTime = infoLogStatistics.GetEntityXmlTime;
      LoadEntityXmlTime = infoLogStatistics.LoadEntityXmlTime;
      GetEntityJsonTime = infoLogStatistics.GetEntityJsonTime;
      LoadEntityJsonTime = infoLogStatistics.LoadEntityJsonTime;
      SaveRuleSessionStateTime = infoLogStatistics.SaveRuleSessionStateTime;
      LoadRuleSessionStateTime = infoLogStatistics.LoadRuleSessionStateTime;
      CatalogStatistics = infoLogStatistics.CatalogStatistics;
    }

    internal void MergeCompileStats(CompileStatistics stats, EngineLogOptions logOptions) {
      // When summary stats are off, nothing is recorded, so the report totals stay at whatever
      // earlier merges left.
      if( !logOptions.IncludeSummaryStats() ) return;

      // Compile results arrive as a collection of samples, and each one is added separately, so
      // SampleCount goes up by the number of items.
      stats.MetadataCompileTime.ForEach(stat =>
        MetadataCompileTime.AddSample(stat));
      stats.FunctionCompileTime.ForEach(stat =>
        FunctionCompileTime.AddSample(stat));
      // The catalog statistics get the same compile result, so RunningTotalAllTime can fall back
      // on the catalog total when no metadata samples were recorded.
      CatalogStatistics.MergeCompileStats(stats);
    }

    internal void MergeExecutionStats(RuleExecutionLog log, int dataQueryCacheDepth, EngineLogOptions logOptions) {
      if( !logOptions.IncludeSummaryStats() ) return;

      // Overwritten on every merge, so it holds the depth from the latest execution and not a
      // running value.
      CurrentDataQueryCacheDepth = dataQueryCacheDepth;
      // Each call counts as one rule-execution sample. The nested timings below are folded in from
      // the log's own statistics, and empty ones are skipped.
      RuleExecutionTime.AddSample(log.RuleExecutionTime);
      if( log.Statistics.FunctionCompileTime.SampleCount > 0 )
        FunctionCompileTime.Merge(log.Statistics.FunctionCompileTime);
      if(log.Statistics.BoundStateRefreshTime.SampleCount>0)
        BoundStateRefreshTime.Merge(log.Statistics.BoundStateRefreshTime);
      var withinDataQuery = log.Statistics.ExternalDataQueryCallTime;
      if(withinDataQuery.SampleCount>0)
        ExternalDataQueryCallTime.Merge(withinDataQuery);
      var withinSqlExternalMethod = log.Statistics.ExternalMethodCallTime;
      if (withinSqlExternalMethod.SampleCount > 0)
        ExternalMethodCallTime.Merge(withinSqlExternalMethod);
      var withinSmtpCall = log.Statistics.ExternalSmtpCallTime;
      if (withinSmtpCall.SampleCount > 0)
        ExternalSmtpCallTime.Merge(withinSmtpCall);
      var withinWebServiceCall = log.Statistics.ExternalWebServiceCallTime;
      if(withinWebServiceCall.SampleCount>0)
        ExternalWebServiceCallTime.Merge(withinWebServiceCall);
      var withinWorkflowCall = log.Statistics.ExternalWorkflowCallTime;
      if (withinWorkflowCall.SampleCount > 0)
        ExternalWorkflowCallTime.Merge(withinWorkflowCall);
    }

    internal static string GetLastRuleExecutionRunningTotalAllReport(RuleSessionStatistics idleStatistics, string ruleSetId) {
      var sb = new System.Text.StringBuilder();
      // A null ruleSetId means ApplyRules ran. For example, "Main" gives the header
      // RuleSession.ExecuteRuleSet("Main"): RunningTotalAll report:.
      sb.AppendLine(ruleSetId == null
        ? "RuleSession.ApplyRules: RunningTotalAll report:"
        : $"RuleSession.ExecuteRuleSet(\"{ruleSetId}\"): RunningTotalAll report:");
      sb.AppendLine();
      sb.Append(idleStatistics.GetRunningTotalAllReport());
      return sb.ToString();
    }

    internal static string GetLastCompileRunningTotalAllReport(RuleSessionStatistics idleStatistics, bool isBackgroundCompilation, bool configuredBackgroundCompilation) {
      var sb = new System.Text.StringBuilder();
      sb.AppendLine("RuleApplication Compile: RunningTotalAll report:");
      sb.AppendLine();
      sb.Append(idleStatistics.GetRunningTotalAllReport());
      // A full report body ends with a newline, so this line stands on its own. The warning text
      // returned when summary stats are off has no trailing newline, so in that case this line is
      // joined onto it.
      sb.AppendLine($"Is Background Compilation: {isBackgroundCompilation} (Configured: {configuredBackgroundCompilation})");
      return sb.ToString();
    }

    internal static string GetLastCreateEntityRunningTotalAllReport(RuleSessionStatistics idleStatistics) {
      var sb = new System.Text.StringBuilder();
      sb.AppendLine("RuleSession.CreateEntity: RunningTotalAll report:");
      sb.AppendLine();
      sb.Append(idleStatistics.GetRunningTotalAllReport());
      return sb.ToString();
    }

    internal static string GetLastCreateDecisionRunningTotalAllReport(RuleSessionStatistics idleStatistics) {
      var sb = new System.Text.StringBuilder();
      sb.AppendLine("RuleSession.CreateDecision: RunningTotalAll report:");
      sb.AppendLine();
      sb.Append(idleStatistics.GetRunningTotalAllReport());
      return sb.ToString();
    }

    /// <summary>
    /// Returns the delegate itself, so each caller reads the current settings when it invokes it.
    /// </summary>
    internal Func<RuleSessionSettings> SessionSettings => _sessionSettings;
  }
}
