using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetShareableDefsResponse

	/// <summary>
	/// Rule app response object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class GetShareableDefsResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// Collection of shared defs.
		/// </summary>
		[MessageBodyMember]
		public Dictionary<DefInfo, List<DefInfo>> Defs = new Dictionary<DefInfo, List<DefInfo>>();

		#endregion
	}

	#endregion GetShareableDefsResponse
}
