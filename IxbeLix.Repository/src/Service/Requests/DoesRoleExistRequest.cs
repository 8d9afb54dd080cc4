/*
 * Carries one role identifier as the message body; the empty constructor leaves RoleId at its
 * default, and the other stores the given identifier as is.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class DoesRoleExistRequest : RepositoryWebRequest
	{
			
		[MessageBodyMember]
		public IxbeLix.Security.Identifier RoleId;

		public DoesRoleExistRequest()
		{
		}
	
		public DoesRoleExistRequest(IxbeLix.Security.Identifier roleId)
		{
			this.RoleId = roleId;
		}
	}
}
