/*
 * Carries one role name as the message body of a service request; XmlSerializer and message
 * deserialization need the parameterless constructor.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class AddRoleRequest : RepositoryWebRequest
	{
			
		[MessageBodyMember]
		public string RoleName;

		public AddRoleRequest()
		{
		}
	
		public AddRoleRequest(string roleName)
		{
			this.RoleName = roleName;
		}
	}
}
