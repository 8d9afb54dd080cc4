using System.Collections.Specialized;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.ViewsAndControllers;

namespace IxbeLix.Repository.Upgraders
{
    /// <summary>
    /// Pre-70 step. Entities for anonymous complex types are named from their actual usages since
    /// version 70. Every XML schema end point with an embedded XSD is imported again, merged with
    /// its prior entities, and applied to the rule application. Entities or fields that the apply
    /// removes are reported as upgrader warnings.
    /// </summary>
    internal static class UpgradeXsdAnonEntities
    {
        public static void Upgrade(RuleApplicationDef ruleApp, StringCollection upgraderWarnings)
        {
            foreach (EndPointDef endPoint in ruleApp.EndPoints)
            {
                var xmlSchemaDef = endPoint as XmlSchemaDef;
                // Schemas that are not embedded cannot be read again here, so they keep their
                // entities until they are next imported.
                if (xmlSchemaDef == null || !xmlSchemaDef.HasEmbeddedXsd)
                    continue;

                var controller = new XmlSchemaDefController(xmlSchemaDef);
                controller.ReImportEmbeddedSchemas();

                var removed = new StringCollection();
                foreach (string result in controller.Apply())
                {
                    if (result.ToLower().StartsWith("removed "))
                        removed.Add(result);
                }
                if (removed.Count > 0)
                    upgraderWarnings.Add("at least one entity or field removed during Xsd anonymous entity upgrade of '" + xmlSchemaDef.Name + "': " + System.Environment.NewLine + Utility.StringCollectionToNewlineDelimitedString(removed));
            }
        }
    }
}
