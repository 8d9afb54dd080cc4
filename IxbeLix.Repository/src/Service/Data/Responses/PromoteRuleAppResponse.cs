using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region PromoteRuleAppResponse

	/// <summary>
	/// Represents a Web Service response from a Promote Rule App request.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class PromoteRuleAppResponse : RepositoryWebResponse
	{
		/// <summary>
		/// Rule app XML.
		/// </summary>
		[MessageBodyMember]
		public DefXml AppXml = DefXml.None;
	}

	#endregion PromoteRuleAppResponse
}
