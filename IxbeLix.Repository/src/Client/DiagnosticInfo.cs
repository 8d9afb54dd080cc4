/*
 * Sends the overall result of a catalog diagnostic run as a data contract: a validity flag and the
 * per-rule results behind it.
 */
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Client
{
    [DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public sealed class DiagnosticInfo
    {
        [DataMember]
        public bool IsValid { get; set; }

        [DataMember]
        public DiagnosticResult[] DiagnosticResults { get; set; }
    }
}
