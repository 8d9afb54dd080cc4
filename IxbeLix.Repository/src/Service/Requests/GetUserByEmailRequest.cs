/*
 * Carries an email address string as its message body member; the constructor stores it exactly as
 * passed, with no trimming, casing or format check.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetUserByEmailRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public string EmailAddress;

		public GetUserByEmailRequest()
		{
		}
	
		public GetUserByEmailRequest(string emailAddress)
		{
			this.EmailAddress = emailAddress;
		}
	}
}
