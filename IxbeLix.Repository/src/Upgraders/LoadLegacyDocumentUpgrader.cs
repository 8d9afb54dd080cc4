/*
 * Builds a rule application from an already parsed XML document. It deserializes the document's
 * text, then applies the pre-Asimov upgrade, the function-syntax upgrade for feature versions
 * below 39, and the legacy element-name mapping when Name is null. Finally it initializes the
 * result with a formatted copy of the XML.
 */
using System.Xml.Linq;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Upgraders
{
    internal sealed class LoadLegacyDocumentUpgrader : RuleApplicationUpgrader
    {
        private readonly XDocument _document;

        public LoadLegacyDocumentUpgrader(XDocument xdoc)
        {
            _document = xdoc;
        }

        public override RuleApplicationDef Load()
        {
            RuleApplicationDef ruleApp;
            // Deserialization and the upgrades run under the invariant culture, so
            // culture-sensitive parsing of values does not depend on the calling thread's culture.
            using (CultureUtility.SwitchThreadCultureToInvariant())
            {
                ruleApp = (RuleApplicationDef)XmlSerializationUtility.GetObjectFromXmlStringEx(_document.ToString(), typeof(RuleApplicationDef));
                // Starts with an empty message list so later upgrade steps begin from no messages.
                ruleApp.UpgraderMessageList = new string[0];

                RuleApplicationDef UpgradedRuleApp = UpgradePreAsimovApps_NoDeserializationErrors(ruleApp, _document.ToString());
                if (UpgradedRuleApp != null)
                    ruleApp = UpgradedRuleApp;

                if (ruleApp.FeatureVersion < 39)
                    ruleApp = RuleApplicationUpgraders.UpgradeExpressionTemplateDefSupportAsFunctionSyntax(_document.ToString(), ruleApp);
            }

            // A null Name after deserialization is taken to mean the document uses older element
            // names.
            if (ruleApp.Name == null)
                UpdateFromLegacyElementNames(_document, ruleApp);

            ruleApp.InitAfterDeSerialize(XmlSerializationUtility.FormatXmlString(_document.ToString(), true));
            return ruleApp;
        }
    }
}
