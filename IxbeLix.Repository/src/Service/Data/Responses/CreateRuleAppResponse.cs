using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region CreateRuleAppResponse

	/// <summary>
	/// Represents a Web Service response from a Create Rule App request.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class CreateRuleAppResponse : RepositoryWebResponse
	{
		/// <summary>
		/// Rule app XML.
		/// </summary>
		[MessageBodyMember]
		public DefXml AppXml = DefXml.None;
	}

	#endregion CreateRuleAppResponse
}
