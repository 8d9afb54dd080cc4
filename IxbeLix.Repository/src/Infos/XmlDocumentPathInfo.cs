/*
 * Holds the path of an XML document as a data info, which linked XML document versions look up by
 * name and use as their source. The nested loader adds a new path info to the rule app's data
 * infos, links it to its def, and copies the name and XML path unchanged, without validating them.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class XmlDocumentPathInfo : DataInfo, IRequiresInfoProvider, IXmlDocumentPathInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        public string SourcePath { get; set; }

        public override bool RequiresVersionDatesToResolve
        {
            get { return false; }
        }

        protected override string GetIconName()
        {
            return "LinkedXmlDocument";
        }

        internal class XmlDocumentPathDefLoader
        {
            public static void LoadXmlDocumentPathDef(InfoLoadEngine engine, XmlDocumentPathDef xmlDocumentPathDef)
            {
                var xmlDocInfo = engine.RuleAppInfo.DataInfos.AddNew<XmlDocumentPathInfo>();
                engine.CreateSourceDefInfo(xmlDocumentPathDef, xmlDocInfo);

                xmlDocInfo.Name = xmlDocumentPathDef.Name;
                xmlDocInfo.SourcePath = xmlDocumentPathDef.XmlPath;
            }
        }
    }
}
