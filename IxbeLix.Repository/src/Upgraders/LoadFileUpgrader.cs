/*
 * Loads a rule application from a file path. The file must exist; its XML is read through
 * RuleApplicationDef.GetXml and handed to LoadXmlUpgrader, and the resulting definition is
 * returned. When the calling assembly is outside the SDK, the load is timed and an information log
 * line records the name, revision, file, elapsed milliseconds and thread id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Threading;
using IxbeLix.Common;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Utilities;

namespace IxbeLix.Repository.Upgraders
{
    internal sealed class LoadFileUpgrader : RuleApplicationUpgrader
    {
        private readonly string _originalFileName;
        private readonly Assembly _caller;

        public LoadFileUpgrader(string filename, Assembly caller)
        {
            _originalFileName = filename;
            _caller = caller;
        }

        public override RuleApplicationDef Load()
        {
            // DateTime.MinValue marks that no timing was started, so the log step below is skipped
            // for SDK callers.
            DateTime startTime = DateTime.MinValue;

            // Timing and the load log line apply only when the caller of RuleApplicationDef.Load is
            // outside the SDK.
            if (ReflectionUtils.IsNonSdkAssemblyCaller(_caller))
            {
                startTime = HighResolutionTimer.Instance.UtcNow;
            }

            // A missing file raises a RuleException that names the path, before any XML is read.
            if (!File.Exists(_originalFileName))
                throw new RuleException("File not found: " + _originalFileName);

            var def = new LoadXmlUpgrader(RuleApplicationDef.GetXml(_originalFileName)).Load();

            if (startTime != DateTime.MinValue)
            {
                Global.Log.LogInformation(def, string.Format("RuleApplicationDef.Load: Successfully loaded ruleapp '{0}': {1}: from file '{2}': {3}ms ThreadId: {4}",
                    def.Name,
                    def.Revision,
                    _originalFileName,
                    HighResolutionTimer.Instance.GetDuration(startTime).TotalMilliseconds.ToString("#0.000"),
                    Thread.CurrentThread.ManagedThreadId));
            }

            return def;

        }
    }
}
