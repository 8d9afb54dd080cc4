/*
 * Carries a group name in the Groupname field as its message body; the empty constructor leaves it
 * null, and the other stores the given name unchanged.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType(Namespace="http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetGroupByNameRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public string Groupname;

		public GetGroupByNameRequest()
		{
		}
		public GetGroupByNameRequest(string groupName)
		{
			this.Groupname = groupName;
		}
	}
}
