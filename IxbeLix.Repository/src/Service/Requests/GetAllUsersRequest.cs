/*
 * Carries one boolean flag, IncludeInactive, in the message body; a request built with the empty
 * constructor leaves it false, the default for bool.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetAllUsersRequest : RepositoryWebRequest
	{

		[MessageBodyMember]
		public bool IncludeInactive;
		
		public GetAllUsersRequest()
		{
		}
	
		public GetAllUsersRequest(bool includeInactive)
		{
			this.IncludeInactive = includeInactive;
		}
	}
}
