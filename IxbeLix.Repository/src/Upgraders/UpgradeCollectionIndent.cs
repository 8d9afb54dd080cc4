using System.Xml.Linq;

namespace IxbeLix.Repository.Upgraders
{
    /// <summary>
    /// Pre-74 step. Rule applications saved before IndentUnboundCollectionXml existed wrote entity
    /// collection members without an outer element. The setting now defaults to true, so an older
    /// document that does not carry it is given an explicit false to keep its XML shape.
    /// </summary>
    internal sealed class UpgradeCollectionIndent
    {
        private readonly XDocument _xdoc;

        public UpgradeCollectionIndent(XDocument xdoc)
        {
            _xdoc = xdoc;
        }

        public XDocument Load()
        {
            XElement root = _xdoc.Root;
            if (root != null && root.Name.LocalName == "RuleApplicationDef")
            {
                // The root's members are in the schema namespace, as in XmlElementNames.
                XName indentName = XName.Get("IndentUnboundCollectionXml", UpgraderState.NamespaceUri);
                if (root.Element(indentName) == null)
                    root.Add(new XElement(indentName, "false"));
            }
            return _xdoc;
        }
    }
}
