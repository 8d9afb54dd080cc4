/*
 * Wraps the name of a group to add in a service message body; the empty constructor serves
 * deserialization, and the other sets Groupname directly.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType(Namespace="http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class AddGroupRequest : RepositoryWebRequest
	{

		[MessageBodyMember]
		public string Groupname;

		public AddGroupRequest()
		{
		}
		public AddGroupRequest(string groupName)
		{
			this.Groupname = groupName;
		}
	}
}
