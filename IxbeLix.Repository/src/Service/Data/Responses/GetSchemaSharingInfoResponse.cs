using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetSchemaSharingInfoResponse

	/// <summary>
	/// Schema sharing info response object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class GetSchemaSharingInfoResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// Schema sharing info.
		/// </summary>
		[MessageBodyMember]
		public SchemaSharingInfo Info;

		#endregion
	}

	#endregion GetSchemaSharingInfoResponse
}
