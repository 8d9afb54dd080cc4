/*
 * Carries a user name in the Username field as its message body; the empty constructor leaves it
 * null, and the other stores the given name unchanged.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType(Namespace="http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetUserByNameRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public string Username;

		public GetUserByNameRequest()
		{
		}
		public GetUserByNameRequest(string username)
		{
			this.Username = username;
		}
	}
}
