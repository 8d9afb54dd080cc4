/*
 * Carries a role name as its message body; the empty constructor leaves RoleName null, and the
 * other stores the given name unchanged.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType(Namespace="http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetRoleByNameRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public string RoleName;

		public GetRoleByNameRequest()
		{
		}

		public GetRoleByNameRequest(string roleName)
		{
			this.RoleName = roleName;
		}
	}
}
