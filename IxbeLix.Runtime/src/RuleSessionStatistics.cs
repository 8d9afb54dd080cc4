/*
 * Collects timing samples for one rule session and presents them as XML or as a plain-text
 * running-total report. The constructor creates one ExecStatInfo per timed operation. The merge
 * methods in the companion part fill them, and WriteXml and GetRunningTotalAllReport read them
 * together with cache and process figures taken from RuleApplicationCache and the current process.
 * Process id and start time are read once per type, while the request id, settings and rule
 * application info are read only when a report or property needs them.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using System.Xml;
using System.Xml.Serialization;

namespace IxbeLix.Runtime {
  public sealed partial class RuleSessionStatistics {
    #region Data Members
    /// <summary>
    /// Every element WriteXml writes uses this namespace, but attributes are written without one.
    /// </summary>
    const string XmlSchemaNamespace = "http://schemas.example/XmlSchema/Schema";
    /// <summary>
    /// Lazy, so the rule application info is resolved only when the name or revision is first read.
    /// </summary>
    readonly Lazy<IRuleApplicationInfo> _ruleAppInfo;
    readonly Func<RuleSessionSettings> _sessionSettings;
    static readonly int _processId;
    static readonly DateTime _processStartTime;
    Func<string> _getRequestId;

    /// <summary>
    /// Runs once for the type. If the process can't be queried, the id is 0 and the start time is
    /// the moment of type initialization, so ProcessUptime then counts from that moment.
    /// </summary>
    static RuleSessionStatistics() {
      try {
        Process process = Process.GetCurrentProcess();
        _processId = process.Id;
        _processStartTime = process.StartTime;
      } catch( Exception ) {
        _processId = 0;
        _processStartTime = DateTime.Now;
      }
    }
    #endregion Data Members

    #region Constructor
    /// <summary>
    /// Every statistic starts as a new empty holder, so the properties are never null unless Load
    /// copies null ones in.
    /// </summary>
    internal RuleSessionStatistics( Guid sessionId, Lazy<IRuleApplicationInfo> ruleAppInfo, Func<RuleSessionSettings> sessionSettings, Func<string> requestId ) {
      _ruleAppInfo = ruleAppInfo;
      _sessionSettings = sessionSettings;
      SessionId = sessionId;
      _getRequestId = requestId;
      MetadataCompileTime = new ExecStatInfo();
      FunctionCompileTime = new ExecStatInfo();
      CreateEntityTime = new ExecStatInfo();
      CreateDecisionTime = new ExecStatInfo();
      RuleExecutionTime = new ExecStatInfo();
      BoundStateRefreshTime = new ExecStatInfo();

      ExternalDataQueryCallTime = new ExecStatInfo();
      ExternalMethodCallTime = new ExecStatInfo();
      ExternalSmtpCallTime = new ExecStatInfo();
      ExternalWebServiceCallTime = new ExecStatInfo();
      ExternalWorkflowCallTime = new ExecStatInfo();

      GetEntityXmlTime = new ExecStatInfo();
      LoadEntityXmlTime = new ExecStatInfo();

      GetEntityJsonTime = new ExecStatInfo();
      LoadEntityJsonTime = new ExecStatInfo();

      SaveRuleSessionStateTime = new ExecStatInfo();
      LoadRuleSessionStateTime = new ExecStatInfo();

      CatalogStatistics = new CatalogRuleApplicationStatistics();
    }
    #endregion Constructor

    #region Public Methods
    /// <summary>
    /// Runs the delegate on each call, so the id reflects the caller's current context rather than
    /// a stored value.
    /// </summary>
    public string GetRequestId() {
      return _getRequestId();
    }
    #endregion Public Methods

    #region Public Properties
    public Guid SessionId { get; private set; }
    public string RuleApplicationName => _ruleAppInfo.Value.Name;
    /// <summary>
    /// Throws InvalidCastException if the def is not a RuleRepositoryDefBase.
    /// </summary>
    public int RuleApplicationRevision => ((RuleRepositoryDefBase)_ruleAppInfo.Value.GetRuleApplicationDef()).Revision;
    public ExecStatInfo MetadataCompileTime { get; private set; }
    public ExecStatInfo FunctionCompileTime { get; private set; }
    public ExecStatInfo CreateEntityTime { get; private set; }
    public ExecStatInfo CreateDecisionTime { get; private set; }
    public ExecStatInfo RuleExecutionTime { get; private set; }
    public ExecStatInfo BoundStateRefreshTime { get; private set; }

    /// <summary>
    /// Total time spent during ExternalData queries triggered by rules 
    /// </summary>
    public ExecStatInfo ExternalDataQueryCallTime { get; private set; }

    /// <summary>
    /// Total time spent during SqlExternalMethods triggered by rules
    /// </summary>
    public ExecStatInfo ExternalMethodCallTime { get; private set; }

    /// <summary>
    /// Total time spent during Smtp calls triggered by rules
    /// </summary>
    public ExecStatInfo ExternalSmtpCallTime { get; private set; }

    /// <summary>
    /// Total time spent during WebService calls triggered by rules
    /// </summary>
    public ExecStatInfo ExternalWebServiceCallTime { get; private set; }

    /// <summary>
    /// Total time spent during Workflow calls triggered by rules
    /// </summary>
    public ExecStatInfo ExternalWorkflowCallTime { get; private set; }

    public ExecStatInfo GetEntityXmlTime { get; private set; }
    public ExecStatInfo LoadEntityXmlTime { get; private set; }

    public ExecStatInfo GetEntityJsonTime { get; private set; }
    public ExecStatInfo LoadEntityJsonTime { get; private set; }

    public ExecStatInfo SaveRuleSessionStateTime { get; private set; }
    public ExecStatInfo LoadRuleSessionStateTime { get; private set; }

    public CatalogRuleApplicationStatistics CatalogStatistics { get; private set; }

    /// <summary>
    /// Metadata compile time counts only when it has samples, and otherwise the catalog total
    /// stands in. Function compile time counts only when no rule execution was recorded. Example: 0
    /// metadata samples with catalog 40ms, function compile 30ms, and two rule executions totalling
    /// 100ms gives 40 + 0 + 100 plus the remaining addends. BoundStateRefresh and the External*
    /// timings are not added.
    /// </summary>
    public TimeSpan RunningTotalAllTime =>
      (MetadataCompileTime.SampleCount == 0 ? CatalogStatistics.RunningTotalAllTime : MetadataCompileTime.RunningTotal) +
      (RuleExecutionTime.SampleCount == 0 ? FunctionCompileTime.RunningTotal : TimeSpan.Zero) + // ok to exclude FunctionCompileTime because it overlaps RuleExecutionTime
      CreateEntityTime.RunningTotal +
      CreateDecisionTime.RunningTotal +
      RuleExecutionTime.RunningTotal +
      GetEntityXmlTime.RunningTotal +
      LoadEntityXmlTime.RunningTotal +
      GetEntityJsonTime.RunningTotal +
      LoadEntityJsonTime.RunningTotal +
      SaveRuleSessionStateTime.RunningTotal +
      LoadRuleSessionStateTime.RunningTotal;

    /// <summary>
    /// Is 0 whenever the cache policy is not DefaultRuleApplicationCachePolicy, and the text report
    /// then leaves out the line.
    /// </summary>
    public int MaxRuleApplicationCacheDepth => RuleApplicationCache.Instance.CachePolicy is DefaultRuleApplicationCachePolicy defaultPolicy ? defaultPolicy.CacheDepthLimit : 0;
    public int CurrentRuleApplicationCacheDepth => RuleApplicationCache.Instance.Count;
    /// <summary>
    /// Stays 0 until MergeExecutionStats sets it.
    /// </summary>
    public int CurrentDataQueryCacheDepth { get; private set; }
    public TimeSpan RuleApplicationCacheUptime => RuleApplicationCache.Instance.Uptime;

    /// <summary>
    /// Both values are local time, so the difference is the time since the process started, or
    /// since type initialization when the process query failed.
    /// </summary>
    public TimeSpan ProcessUptime => DateTime.Now.Subtract(_processStartTime);
    #endregion Public Properties

    #region Public Methods
    /// <summary>
    /// Every statistic element is written even when it has no samples, unlike the text report, and
    /// the order matches the report's order.
    /// </summary>
    public void WriteXml(XmlWriter writer) {
      writer.WriteStartElement("RuleSessionStatistics", XmlSchemaNamespace);
      // The delegate is called twice here, so the checked value and the written value come from
      // separate calls.
      if( !string.IsNullOrEmpty(GetRequestId()) )
        writer.WriteAttributeString("requestId", GetRequestId());
      writer.WriteAttributeString("sessionId", SessionId.ToString());
      writer.WriteAttributeString("ruleApplicationName", RuleApplicationName);
      writer.WriteAttributeString("ruleApplicationRevision", RuleApplicationRevision.ToString());
      // This is the thread that writes the XML, which need not be the thread that recorded the
      // samples.
      writer.WriteAttributeString("threadId", System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
      writer.WriteAttributeString("processId", _processId.ToString());

      writer.WriteStartElement("MetadataCompileTime", XmlSchemaNamespace);
      MetadataCompileTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("FunctionCompileTime", XmlSchemaNamespace);
      FunctionCompileTime.WriteXml(writer);
      writer.WriteEndElement();

      CatalogStatistics.WriteXml(writer);

      writer.WriteStartElement("LoadRuleSessionStateTime", XmlSchemaNamespace);
      LoadRuleSessionStateTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("CreateEntityTime", XmlSchemaNamespace);
      CreateEntityTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("CreateDecisionTime", XmlSchemaNamespace);
      CreateDecisionTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("LoadEntityXmlTime", XmlSchemaNamespace);
      LoadEntityXmlTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("LoadEntityJsonTime", XmlSchemaNamespace);
      LoadEntityJsonTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("RuleExecutionTime", XmlSchemaNamespace);
      RuleExecutionTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("BoundStateRefreshTime", XmlSchemaNamespace);
      BoundStateRefreshTime.WriteXml(writer);
      writer.WriteEndElement();

      // The element is named ExternalSqlQueryCallTime though it holds ExternalDataQueryCallTime.
      // The text report uses the same label, so readers of either output expect this name.
      writer.WriteStartElement("ExternalSqlQueryCallTime", XmlSchemaNamespace);
      ExternalDataQueryCallTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("ExternalMethodCallTime", XmlSchemaNamespace);
      ExternalMethodCallTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("ExternalSmtpCallTime", XmlSchemaNamespace);
      ExternalSmtpCallTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("ExternalWebServiceCallTime", XmlSchemaNamespace);
      ExternalWebServiceCallTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("ExternalWorkflowCallTime", XmlSchemaNamespace);
      ExternalWorkflowCallTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("GetEntityXmlTime", XmlSchemaNamespace);
      GetEntityXmlTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("GetEntityJsonTime", XmlSchemaNamespace);
      GetEntityJsonTime.WriteXml(writer);
      writer.WriteEndElement();

      writer.WriteStartElement("SaveRuleSessionStateTime", XmlSchemaNamespace);
      SaveRuleSessionStateTime.WriteXml(writer);
      writer.WriteEndElement();

      // TimeSpan.ToString() uses the constant format, such as 00:00:01.5000000, not milliseconds
      // as in the text report.
      writer.WriteElementString("RunningTotalAllTime", XmlSchemaNamespace, RunningTotalAllTime.ToString());
      writer.WriteElementString("MaxRuleApplicationCacheDepth", XmlSchemaNamespace, MaxRuleApplicationCacheDepth.ToString());
      writer.WriteElementString("CurrentRuleApplicationCacheDepth", XmlSchemaNamespace, CurrentRuleApplicationCacheDepth.ToString());
      writer.WriteElementString("CurrentDataQueryCacheDepth", XmlSchemaNamespace, CurrentDataQueryCacheDepth.ToString());
      writer.WriteElementString("RuleApplicationCacheUptime", XmlSchemaNamespace, RuleApplicationCacheUptime.ToString());
      writer.WriteElementString("ProcessUptime", XmlSchemaNamespace, ProcessUptime.ToString());

      writer.WriteEndElement();
    }

    public string GetXml() {
      var sb = new StringBuilder();
      // Disposing the writer flushes it into the StringBuilder, so reading sb before the using
      // block ends could miss output. Because the writer has default settings apart from
      // indenting, the result begins with an XML declaration.
      using( XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true }) ) {
        WriteXml(writer);
      }

      return sb.ToString();
    }

    public string GetRunningTotalAllReport() {
      // Checks the settings flag directly at report time. If the settings no longer carry the
      // flag, the warning replaces any statistics already collected.
      if( !_sessionSettings().LogOptions.HasFlag(EngineLogOptions.SummaryStatistics) ) {
        return $"Warning: Statistics are only available when RuleSession.Settings.LogOptions contains the {nameof(EngineLogOptions)}.{EngineLogOptions.SummaryStatistics} flag.";
      }

      var sb = new StringBuilder();
      if( MetadataCompileTime.SampleCount > 0 ) {
        // Each line gives the total in milliseconds with three decimals, then the sample count.
        // For example, 1.5s over 2 samples prints "MetadataCompileTime: 1500.000ms 2". The decimal
        // separator follows the current culture.
        sb.AppendFormat("MetadataCompileTime: {0}ms {1}", MetadataCompileTime.RunningTotal.TotalMilliseconds.ToString("F3"), MetadataCompileTime.SampleCount);
        sb.AppendLine();
      }

      if( FunctionCompileTime.SampleCount > 0 ) {
        sb.AppendFormat("FunctionCompileTime: {0}ms {1}", FunctionCompileTime.RunningTotal.TotalMilliseconds.ToString("F3"), FunctionCompileTime.SampleCount);
        sb.AppendLine();
      }

      // Appended without a line break of its own, so the catalog report must end its lines itself.
      sb.Append(CatalogStatistics.GetRunningTotalAllReport());

      if( LoadRuleSessionStateTime.SampleCount > 0 ) {
        sb.AppendFormat("LoadRuleSessionStateTime: {0}ms {1}", LoadRuleSessionStateTime.RunningTotal.TotalMilliseconds.ToString("F3"), LoadRuleSessionStateTime.SampleCount);
        sb.AppendLine();
      }

      if( CreateEntityTime.SampleCount > 0 ) {
        sb.AppendFormat("CreateEntityTime: {0}ms {1}", CreateEntityTime.RunningTotal.TotalMilliseconds.ToString("F3"), CreateEntityTime.SampleCount);
        sb.AppendLine();
      }

      if( CreateDecisionTime.SampleCount > 0 ) {
        sb.AppendFormat("CreateDecisionTime: {0}ms {1}", CreateDecisionTime.RunningTotal.TotalMilliseconds.ToString("F3"), CreateDecisionTime.SampleCount);
        sb.AppendLine();
      }

      if( LoadEntityXmlTime.SampleCount > 0 ) {
        sb.AppendFormat("LoadEntityXmlTime: {0}ms {1}", LoadEntityXmlTime.RunningTotal.TotalMilliseconds.ToString("F3"), LoadEntityXmlTime.SampleCount);
        sb.AppendLine();
      }

      if( LoadEntityJsonTime.SampleCount > 0 ) {
        sb.AppendFormat("LoadEntityJsonTime: {0}ms {1}", LoadEntityJsonTime.RunningTotal.TotalMilliseconds.ToString("F3"), LoadEntityJsonTime.SampleCount);
        sb.AppendLine();
      }

      if( RuleExecutionTime.SampleCount > 0 ) {
        sb.AppendFormat("RuleExecutionTime: {0}ms {1}", RuleExecutionTime.RunningTotal.TotalMilliseconds.ToString("F3"), RuleExecutionTime.SampleCount);
        sb.AppendLine();
      }
      if( BoundStateRefreshTime.SampleCount > 0 ) {
        sb.AppendFormat("BoundStateRefreshTime: {0}ms {1}", BoundStateRefreshTime.RunningTotal.TotalMilliseconds.ToString("F3"), BoundStateRefreshTime.SampleCount);
        sb.AppendLine();
      }
      if( ExternalDataQueryCallTime.SampleCount > 0 ) {
        sb.AppendFormat("ExternalSqlQueryCallTime: {0}ms {1}", ExternalDataQueryCallTime.RunningTotal.TotalMilliseconds.ToString("F3"), ExternalDataQueryCallTime.SampleCount);
        sb.AppendLine();
      }

      if( ExternalMethodCallTime.SampleCount > 0 ) {
        sb.AppendFormat("ExternalMethodCallTime: {0}ms {1}", ExternalMethodCallTime.RunningTotal.TotalMilliseconds.ToString("F3"), ExternalMethodCallTime.SampleCount);
        sb.AppendLine();
      }

      if( ExternalSmtpCallTime.SampleCount > 0 ) {
        sb.AppendFormat("ExternalSmtpCallTime: {0}ms {1}", ExternalSmtpCallTime.RunningTotal.TotalMilliseconds.ToString("F3"), ExternalSmtpCallTime.SampleCount);
        sb.AppendLine();
      }

      if( ExternalWebServiceCallTime.SampleCount > 0 ) {
        sb.AppendFormat("ExternalWebServiceCallTime: {0}ms {1}", ExternalWebServiceCallTime.RunningTotal.TotalMilliseconds.ToString("F3"), ExternalWebServiceCallTime.SampleCount);
        sb.AppendLine();
      }

      if( ExternalWorkflowCallTime.SampleCount > 0 ) {
        sb.AppendFormat("ExternalWorkflowCallTime: {0}ms {1}", ExternalWorkflowCallTime.RunningTotal.TotalMilliseconds.ToString("F3"), ExternalWorkflowCallTime.SampleCount);
        sb.AppendLine();
      }

      if( GetEntityXmlTime.SampleCount > 0 ) {
        sb.AppendFormat("GetEntityXmlTime: {0}ms {1}", GetEntityXmlTime.RunningTotal.TotalMilliseconds.ToString("F3"), GetEntityXmlTime.SampleCount);
        sb.AppendLine();
      }

      if( GetEntityJsonTime.SampleCount > 0 ) {
        sb.AppendFormat("GetEntityJsonTime: {0}ms {1}", GetEntityJsonTime.RunningTotal.TotalMilliseconds.ToString("F3"), GetEntityJsonTime.SampleCount);
        sb.AppendLine();
      }

      if( SaveRuleSessionStateTime.SampleCount > 0 ) {
        sb.AppendFormat("SaveRuleSessionStateTime: {0}ms {1}", SaveRuleSessionStateTime.RunningTotal.TotalMilliseconds.ToString("F3"), SaveRuleSessionStateTime.SampleCount);
        sb.AppendLine();
      }

      // Always printed, even as 0.000ms. The two line breaks that follow put a blank line between
      // the timings and the context section.
      sb.AppendFormat("RunningTotalAllTime: {0}ms", RunningTotalAllTime.TotalMilliseconds.ToString("F3"));
      sb.AppendLine();
      sb.AppendLine();

      if( !string.IsNullOrEmpty(GetRequestId()) ) {
        sb.AppendFormat("RequestId: {0}", GetRequestId());
        sb.AppendLine();
      }

      // Left out for an empty Guid.
      if( SessionId != Guid.Empty ) {
        sb.AppendFormat("SessionId: {0}", SessionId);
        sb.AppendLine();
      }
      sb.AppendFormat("RuleApplication '{0}': {1}", RuleApplicationName, RuleApplicationRevision);
      sb.AppendLine();
      if( MaxRuleApplicationCacheDepth > 0 ) {
        sb.AppendFormat("MaxRuleApplicationCacheDepth: {0}", MaxRuleApplicationCacheDepth);
        sb.AppendLine();
      }
      sb.AppendFormat("CurrentRuleApplicationCacheDepth: {0}", CurrentRuleApplicationCacheDepth);
      sb.AppendLine();
      sb.AppendFormat("CurrentDataQueryCacheDepth: {0}", CurrentDataQueryCacheDepth);
      sb.AppendLine();
      // Whole seconds rounded by F0, so 89.6s prints as 90s.
      sb.AppendFormat("RuleApplicationCacheUptime: {0}s", RuleApplicationCacheUptime.TotalSeconds.ToString("F0"));
      sb.AppendLine();
      sb.AppendFormat("ProcessUptime: {0}s", ProcessUptime.TotalSeconds.ToString("F0"));
      sb.AppendLine();
      sb.AppendFormat("ThreadId: {0}", System.Threading.Thread.CurrentThread.ManagedThreadId);
      sb.AppendLine();
      sb.AppendFormat("ProcessId: {0}", _processId);
      sb.AppendLine();

      return sb.ToString();
    }
    #endregion Public Methods
  }
}
