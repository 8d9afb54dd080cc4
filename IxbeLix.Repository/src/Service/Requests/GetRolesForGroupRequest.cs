using System.Xml.Serialization;
using System.ServiceModel;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
	/// <summary>
	/// Request object encapsulating the information needed to retrieve the set of roles associated with the specified group id.
	/// </summary>
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetRolesForGroupRequest : RepositoryWebRequest
	{
		
		[MessageBodyMember]
		public Identifier GroupId;
		
		public GetRolesForGroupRequest()
		{
		}
	
		public GetRolesForGroupRequest( Identifier groupId )
		{
			GroupId = groupId;
		}
	}
}
