using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetRuleAppSummaryResponse

	/// <summary>
	/// Rule App response object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class GetRuleAppSummaryResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// List of rule app info for rule apps found in the repository.
		/// </summary>
		[MessageBodyMember]
		public List<RuleAppInfo> RuleApps;

		#endregion
	}

	#endregion GetRuleAppSummaryResponse
}
