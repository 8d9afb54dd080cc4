using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	/// <summary>
	/// Represents a Web Service response from a Catalog/RuleApp SchemaVersion Upgrade request
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class UpgradeStatusResponse : RepositoryWebResponse
	{
		/// <summary>
		/// Upgrade status
		/// </summary>
		[MessageBodyMember]
		public UpgradeStatus Status = null;

        /// <summary>
        /// Parameterless constructor for message serialization; Status stays null until it is
        /// assigned.
        /// </summary>
        public UpgradeStatusResponse() {}

        /// <summary>
        /// Wraps an upgrade status so it is returned as the message body.
        /// </summary>
        public UpgradeStatusResponse(UpgradeStatus status)
		{
			Status = status;
		}
	}
}
