using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetRefreshedDefsForRuleAppResponse

	/// <summary>
	/// Rule app response object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class GetRefreshedDefsForRuleAppResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// List of defs updated in repository after given timestamp.
		/// </summary>
		[MessageBodyMember]
		public List<Def> Defs;

		#endregion
	}

	#endregion GetRefreshedDefsForRuleAppResponse
}
