using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetDefInfosResponse

	/// <summary>
	/// Response object from a GetDefInfo operation.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class GetDefInfosResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// List of Defs found in the repository.
		/// </summary>
		[MessageBodyMember]
		public List<DefInfo> Defs;

		#endregion
	}

	#endregion GetDefInfosResponse
}
