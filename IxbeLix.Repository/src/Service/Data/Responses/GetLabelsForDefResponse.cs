using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetLabelsForDefResponse

	/// <summary>
	/// Response object from a GetLabelsForDef operation.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class GetLabelsForDefResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// Collection of labels mapped to the artifacts to which they apply.
		/// </summary>
		[MessageBodyMember]
		public Dictionary<Def, List<LabelInfo>> Labels = new Dictionary<Def, List<LabelInfo>>();

		#endregion
	}

	#endregion GetLabelsForDefResponse
}
