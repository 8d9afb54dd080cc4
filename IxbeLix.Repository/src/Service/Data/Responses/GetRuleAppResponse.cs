using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetRuleAppResponse

	/// <summary>
	/// Rule app response object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class GetRuleAppResponse : RepositoryWebResponse
	{
        
		/// <summary>
		/// Rule app XML.
		/// </summary>
		[MessageBodyMember]
		public DefXml RuleAppXml = DefXml.None;

		
	}

	#endregion GetRuleAppResponse
}
