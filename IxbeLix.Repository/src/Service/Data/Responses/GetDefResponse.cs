using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region GetDefResponse

	/// <summary>
	/// Represents a Web Service response from a Get Defs request.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class GetDefResponse : RepositoryWebResponse
	{
		/// <summary>
		/// List of Defs.
		/// </summary>
		[MessageBodyMember]
		public List<DefXml> DefXmls;
	}

	#endregion GetDefResponse
}
