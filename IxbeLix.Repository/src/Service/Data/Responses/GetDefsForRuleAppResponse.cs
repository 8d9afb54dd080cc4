using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetDefsForRuleAppResponse

	/// <summary>
	/// Rule app response object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class GetDefsForRuleAppResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// List of defs contained ixbelix app.
		/// </summary>
		[MessageBodyMember]
		public RuleApplicationDefInfo Defs;

		#endregion
	}

	#endregion GetDefsForRuleAppResponse
}
