using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetAllLabelsResponse

	/// <summary>
	/// Response object from a GetAllLabels operation.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class GetAllLabelsResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// Collection of labels mapped to the artifacts to which they apply.
		/// </summary>
		[MessageBodyMember]
		public Dictionary<LabelInfo, List<DefInfo>> Labels = new Dictionary<LabelInfo, List<DefInfo>>();

		#endregion
	}

	#endregion GetAllLabelsResponse
}
