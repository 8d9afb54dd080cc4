/*
 * Carries the name of one configuration parameter as its message body member; the constructor
 * stores the name unchanged, and the empty one leaves it null.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetConfigParamRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public string ParamName;

		public GetConfigParamRequest()
		{
		}
		public GetConfigParamRequest(string paramName)
		{
			this.ParamName = paramName;
		}
	}
}
