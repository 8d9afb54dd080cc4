using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetDefsForLabelResponse

	/// <summary>
	/// Response object returned during an request to get artifacts applicable to a given label.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class GetDefsForLabelResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// List of defs the operation returned to the client.
		/// </summary>
		[MessageBodyMember]
		public List<DefInfo> Defs;

		#endregion
	}

	#endregion GetDefsForLabelResponse
}
