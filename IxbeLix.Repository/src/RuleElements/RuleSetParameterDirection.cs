/*
 * Direction of a rule set parameter: input, output or both. XmlType sets the XML namespace used to
 * serialize it.
 */
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleElements
{
    [XmlTypeAttribute(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public enum RuleSetParameterDirection
    {
        Input,
        Output,
        InputOutput 
    }
}
