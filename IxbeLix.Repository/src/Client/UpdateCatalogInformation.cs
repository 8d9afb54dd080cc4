/*
 * Holds one catalog name in a class that XmlSerializer and DataContractSerializer can both read
 * and write.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Runtime.Serialization;


namespace IxbeLix.Repository.Client
{
	[XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	[DataContract(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
	public sealed class UpdateCatalogInformation
	{
		[DataMember]
		public string Name { get; set; }
	}
}
