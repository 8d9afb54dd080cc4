using System.Xml.Serialization;
using System.ServiceModel;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
	/// <summary>
	/// Request object encapsulating the information needed to retrieve the set of roles associated with the specified user id.
	/// </summary>
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetRolesForUserRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public Identifier UserId;
		
		public GetRolesForUserRequest()
		{
		}
	
		public GetRolesForUserRequest( Identifier userId )
		{
			UserId = userId;
		}
	}
}
