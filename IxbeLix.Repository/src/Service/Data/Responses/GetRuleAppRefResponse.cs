using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetRuleAppRefResponse

	/// <summary>
	/// Rule App Ref response object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class GetRuleAppRefResponse : RepositoryWebResponse
	{
		/// <summary>
		/// Rule app ref.
		/// </summary>
		[MessageBodyMember]
		public RuleAppRef AppRef;
	}

	#endregion GetRuleAppRefResponse
}
