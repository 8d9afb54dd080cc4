/*
 * Loads a rule application from XML text and upgrades older formats on the way. Load validates
 * when appropriate, applies XML upgrades that must happen before deserialization, and then
 * deserializes. The helpers receive this object as IUpgraderState, whose methods read the working
 * text or replace it. If deserialization throws anything other than a license or validation
 * exception, the text is parsed as an XDocument and upgraded by feature version. The result then
 * gets the remaining version-specific upgrades and initialization, plus optional timing and
 * upgrade-message logging.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using IxbeLix.Common.Utilities;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;

namespace IxbeLix.Repository.Upgraders
{
    internal sealed class LoadXmlUpgrader : RuleApplicationUpgrader, IUpgraderState
    {
        private string _xml;
        /// <summary>
        /// Defaults to this library's assembly. The two-argument constructor replaces it with the
        /// caller assembly that Load checks to decide whether to log timing.
        /// </summary>
        private readonly Assembly _caller = typeof(LoadXmlUpgrader).Assembly;

        public LoadXmlUpgrader(string xml, Assembly caller) : this(xml)
        {
            _caller = caller;
        }

        public LoadXmlUpgrader(string xml)
        {
            // _xml is assigned before the version helpers run, because they receive this object
            // and its IUpgraderState methods read _xml.
            _xml = xml;
            LoadedFeatureVersion = GetFeatureVersion(this);
            RepositoryVersion = GetRepositoryVersion(this);
        }

        public override RuleApplicationDef Load()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            DateTime start = DateTime.MinValue;
            // Timing is logged only when the caller of RuleApplicationDef.LoadXml is outside the
            // SDK; start stays at MinValue otherwise and skips the log below.
            if (ReflectionUtils.IsNonSdkAssemblyCaller(_caller))
            {
                start = HighResolutionTimer.Instance.UtcNow;
            }

            RuleApplicationDef result;
            RuleApplicationDef upgradedDef;
            using (CultureUtility.SwitchThreadCultureToInvariant())
            {
                try
                {
                    XsdValidateIfAppropriate(this);
                    UpgradeXmlBeforeDeserIfNec(this);
                    result = (RuleApplicationDef)XmlSerializationUtility.GetObjectFromXmlString(_xml, typeof(RuleApplicationDef), false);
                    result.UpgraderMessageList = new string[] { };

                    result = CheckReNameSpaceUpgradeCond(result, this, out _);
                }
                catch (IxbeLixLicenseException)
                {
                    // License and schema-validation failures propagate unchanged instead of being
                    // treated as an older format.
                    throw;
                }
                catch (XmlValidationException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    XDocument xdoc;
                    try
                    {
                        xdoc = XDocument.Load(new StringReader(_xml));

                    }
                    catch (Exception)
                    {
                        // If the text is not even well-formed XML, the original deserialization
                        // exception is raised rather than the parse error.
                        throw ex;
                    }
                    // The feature-version upgrade gets both the parsed document and the exception
                    // that made deserialization fail.
                    result = UpgradeFromFeatureVersion(xdoc, ex, this);
                }
            }

            upgradedDef = UpgradePreAsimovApps_NoDeserializationErrors(result, _xml);
            if (upgradedDef != null)
                result = upgradedDef;

            if (result.FeatureVersion < 39)
                result = RuleApplicationUpgraders.UpgradeExpressionTemplateDefSupportAsFunctionSyntax(_xml, result);

            // Reparses the current working text, because no XDocument is kept from the earlier
            // steps.
            if (result.Name == null)
                UpdateFromLegacyElementNames(XDocument.Load(new StringReader(_xml)), result);

            result.InitAfterDeSerialize(_xml);

            if (start != DateTime.MinValue)
                Global.Log.LogInformation(result, string.Format("RuleApplicationDef.LoadXml: Successfully loaded ruleapp '{0}': {1}: {2}ms ThreadId: {3}", result.Name, result.Revision, HighResolutionTimer.Instance.GetDuration(start).TotalMilliseconds.ToString("#0.000"), Thread.CurrentThread.ManagedThreadId));

            // Warns only when the app was saved at an older feature version than the current one
            // and at least one upgrade message was recorded.
            if (RuleApplicationDef.CurrentFeatureVersion > result.LoadedFeatureVersion && result.UpgraderMessageList.Length > 0)
                Global.Log.LogWarning(result, string.Format("RuleApplicationDef.Load: Successfully loaded ruleapp: '{0}': {1}. Following are the upgrade messages:-{2}", result.Name, result.Revision, Utility.StringArrayToNewlineDelimitedString(result.UpgraderMessageList)));

            return result;
        }

        XmlReader IUpgraderState.GetXmlReader()
        {
            // Each call creates a new reader over the current working text, which the caller hands
            // back to ReleaseXmlReader.
            return XmlReader.Create(new StringReader(_xml));
        }

        void IUpgraderState.ReleaseXmlReader(XmlReader reader)
        {
            if (reader != null)
                reader.Dispose();
        }

        string IUpgraderState.GetXml()
        {
            return _xml;
        }

        void IUpgraderState.UpdateWorkingXml(string xml)
        {
            // Replaces the working text, which later deserialization, upgrades and
            // InitAfterDeSerialize read through _xml.
            _xml = xml;
        }
    }
}
