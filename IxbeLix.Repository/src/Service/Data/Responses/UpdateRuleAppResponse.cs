using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region UpdateRuleAppResponse

	/// <summary>
	/// Represents a Web Service response from an Update Rule App request.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class UpdateRuleAppResponse : RepositoryWebResponse { }

	#endregion UpdateRuleAppResponse
}
