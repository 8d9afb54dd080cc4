/*
 * Holds an XML document data info with inline or linked versions, and the loader that builds it
 * from a def. The loader adds the document info, records its name and source endpoint, and then
 * branches on the source type. Both branches create a default version, give it version criteria
 * with no rule version, and fill it from the top-level settings. They then add one more version
 * for each active rule version, filled from that version's own settings. Inline versions copy the
 * XML text, linked versions resolve the endpoint name to an XmlDocumentPathInfo in the rule app's
 * data infos, and the document's icon follows its default version.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Common.Xml.Schema;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;

namespace IxbeLix.Repository.Infos
{
    internal class InlineXmlDocumentVersionInfo : DataVersionInfo, IInlineXmlDocumentVersionInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        public string InlineXml { get; set; }

        protected override string GetIconName()
        {
            return "InlineXmlDocument";
        }
    }

    internal class LinkedXmlDocumentVersionInfo : DataVersionInfo, ILinkedXmlDocumentVersionInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        IXmlDocumentPathInfo ILinkedXmlDocumentVersionInfo.SourceXmlDocumentPathInfo
        {
            get { return this.SourceXmlDocumentPathInfo; }
        }

        public XmlDocumentPathInfo SourceXmlDocumentPathInfo { get; set; }

        protected override string GetIconName()
        {
            return "LinkedXmlDocument";
        }
    }

    /// <summary>
    /// Information node for a XML Document in a Rule App.
    /// </summary>
    internal class XmlDocumentInfo : VersionableDataInfo, IXmlDocumentInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        public string SourceEndpointName { get; set; }

        protected override string GetIconName()
        {
            // Uses the default version's tree icon, so an inline document shows the inline icon;
            // with no default version it falls back to the linked icon.
            return DefaultVersion != null ? ((IVisualDisplayInfo)DefaultVersion).TreeIconName : "LinkedXmlDocument";
        }

        IEnumerable<IDataVersionInfo> IXmlDocumentInfo.GetVersions()
        {
            return Versions.ReadOnly;
        }

        internal class XmlDocumentDefLoader
        {
            public static void Load_XmlDocumentDef(InfoLoadEngine engine, XmlDocumentDef xmlDocumentDef)
            {
                // Missing settings throw a BuildException and stop the load before any info is
                // added.
                if (xmlDocumentDef.Settings == null)
                {
                    var message = AuthoringErrorMessages.Factory.XmlDocumentSettingsAreNull(xmlDocumentDef.Name);
                    throw new BuildException(message);
                }

                var xmlDocSettings = xmlDocumentDef.Settings;
                var xmlDocInfo = engine.RuleAppInfo.DataInfos.AddNew<XmlDocumentInfo>();
                engine.CreateSourceDefInfo(xmlDocumentDef, xmlDocInfo);

                xmlDocInfo.Name = xmlDocumentDef.Name;
                // The endpoint name is stored on the document for both source types, including
                // inline documents.
                xmlDocInfo.SourceEndpointName = xmlDocumentDef.Settings.SourceLocationXmlDocumentPathEndpoint;

                var sourceType = xmlDocSettings.SourceType;

                if (sourceType == XmlDocumentSourceType.Linked)
                {
                    Load_XmlDocumentSettings_Linked(engine, xmlDocInfo, xmlDocSettings);
                }
                else if (sourceType == XmlDocumentSourceType.Inline)
                {
                    Load_XmlDocumentSettings_Inline(engine, xmlDocInfo, xmlDocSettings);
                }
                else
                {
                    var message = AuthoringErrorMessages.Factory.UnexpectedXmlDocumentSourcetype(xmlDocumentDef.Settings.SourceType.ToString());
                    // An unknown source type records an authoring error, but the document info
                    // stays added, with no default version.
                    engine.RecordAuthoringError(xmlDocumentDef, message);
                }
            }

            private static void Load_XmlDocumentSettings_Inline(InfoLoadEngine engine, XmlDocumentInfo xmlDocumentInfo, XmlDocumentSettings xmlDocSettings)
            {
                // The default version comes from engine.NewInfo rather than Versions.AddNew, and
                // it is assigned to DefaultVersion before its criteria are populated.
                var newVersionInfo = engine.NewInfo<InlineXmlDocumentVersionInfo>();

                // set this as the default
                xmlDocumentInfo.DefaultVersion = newVersionInfo;

                // Null is passed as the rule version, since the default version comes from no rule
                // version.
                VersionableDataInfo.Populate_VersionCriteria(engine, xmlDocumentInfo, newVersionInfo, null);
                Populate_InlineXmlDocumentVersion(engine, newVersionInfo, xmlDocSettings);

                foreach (RuleVersion version in xmlDocSettings.Versions.GetActiveVersions(engine))
                {
                    // Each active rule version's ExceptionValue must be an XmlDocumentSettings;
                    // otherwise the cast throws InvalidCastException.
                    var versionSettings = (XmlDocumentSettings)version.ExceptionValue;
                    var newVersion = xmlDocumentInfo.Versions.AddNew<InlineXmlDocumentVersionInfo>();
                    VersionableDataInfo.Populate_VersionCriteria(engine, xmlDocumentInfo, newVersion, version);
                    Populate_InlineXmlDocumentVersion(engine, newVersion, versionSettings);
                }
            }

            /// <summary>
            /// Follows the inline path step for step, using linked version infos and endpoint
            /// resolution in place of inline XML.
            /// </summary>
            private static void Load_XmlDocumentSettings_Linked(InfoLoadEngine engine, XmlDocumentInfo xmlDocumentInfo, XmlDocumentSettings xmlDocSettings)
            {
                var newVersionInfo = engine.NewInfo<LinkedXmlDocumentVersionInfo>();

                // set this as the default
                xmlDocumentInfo.DefaultVersion = newVersionInfo;

                VersionableDataInfo.Populate_VersionCriteria(engine, xmlDocumentInfo, newVersionInfo, null);
                Populate_LinkedXmlDocumentVersion(engine, newVersionInfo, xmlDocSettings);

                foreach (RuleVersion version in xmlDocSettings.Versions.GetActiveVersions(engine))
                {
                    var versionSettings = (XmlDocumentSettings)version.ExceptionValue;
                    var newVersion = xmlDocumentInfo.Versions.AddNew<LinkedXmlDocumentVersionInfo>();
                    VersionableDataInfo.Populate_VersionCriteria(engine, xmlDocumentInfo, newVersion, version);
                    Populate_LinkedXmlDocumentVersion(engine, newVersion, versionSettings);
                }
            }

            private static void Populate_InlineXmlDocumentVersion(InfoLoadEngine engine, InlineXmlDocumentVersionInfo versionInfo, XmlDocumentSettings settings)
            {
                // Copies the XML text as it is; empty or null text is not checked here.
                versionInfo.InlineXml = settings.InlineXml;
            }
            private static void Populate_LinkedXmlDocumentVersion(InfoLoadEngine engine, LinkedXmlDocumentVersionInfo versionInfo, XmlDocumentSettings settings)
            {
                // resolve the load from Uri
                var xmlPath = settings.SourceLocationXmlDocumentPathEndpoint;
                // Each failure below records an authoring error against the settings and returns.
                // SourceXmlDocumentPathInfo then stays null for that version, while the version
                // itself remains in place.
                if (string.IsNullOrEmpty(xmlPath))
                {
                    engine.RecordAuthoringError(settings, "XmlPathUri", AuthoringErrorMessages.Factory.PropertyIsBlank("XmlPathUri"));
                    return;
                }

                // The endpoint is looked up by name among the rule app's data infos, so the XML
                // document path def must already be loaded when this runs.
                var endpoint = engine.RuleAppInfo.DataInfos[xmlPath];
                if (endpoint == null)
                {
                    engine.RecordAuthoringError(settings, "XmlPathUri", AuthoringErrorMessages.Factory.XmlDocumentEndpointPathWasNotFound(xmlPath));
                    return;
                }

                // A name that matches some other kind of data info, such as an XPath query, is
                // rejected here rather than cast.
                if (!(endpoint is XmlDocumentPathInfo))
                {
                    engine.RecordAuthoringError(settings, "XmlPathUri", AuthoringErrorMessages.Factory.EndpointIsNotXmlDocumentPath(xmlPath));
                    return;
                }

                versionInfo.SourceXmlDocumentPathInfo = (XmlDocumentPathInfo)endpoint;
            }
        }

    }
}
