/*
 * Holds a single group identifier in the message body; the second constructor sets GroupId, and
 * the empty one leaves it at its default.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType(Namespace="http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class DoesGroupExistRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public IxbeLix.Security.Identifier GroupId;

		public DoesGroupExistRequest()
		{
		}
		public DoesGroupExistRequest(IxbeLix.Security.Identifier groupId)
		{
			this.GroupId = groupId;
		}
	}
}
