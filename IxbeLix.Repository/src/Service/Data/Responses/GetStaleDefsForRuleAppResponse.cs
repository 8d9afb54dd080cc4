using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetStaleDefsForRuleAppResponse

	/// <summary>
	/// Response object for operation requesting a list of defs in a Rule App.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class GetStaleDefsForRuleAppResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// Collection of defs in repository that were updated since client copy.
		/// </summary>
		[MessageBodyMember]
		public StaleDefInfo StaleDefs;

		#endregion
	}

	#endregion GetStaleDefsForRuleAppResponse
}
