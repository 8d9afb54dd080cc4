using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	/// <summary>
	/// Represents a Web Service response from a rule application schema to catalog upgrade request
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class UpgradeCatalogRuleAppSchemaVersionResponse : RepositoryWebResponse
	{
		/// <summary>
		/// Upgrade information
		/// </summary>
		[MessageBodyMember]
		public UpgradeInfo Info = null;

        /// <summary>
        /// Parameterless constructor for message serialization; Info stays null until it is
        /// assigned.
        /// </summary>
        public UpgradeCatalogRuleAppSchemaVersionResponse() {}

        /// <summary>
        /// Carries the outcome of upgrading a rule application schema in the catalog back to the
        /// client.
        /// </summary>
        public UpgradeCatalogRuleAppSchemaVersionResponse(UpgradeInfo info)
		{
			Info = info;
		}
	}
}
