using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region SearchResponse

	/// <summary>
	/// Search response object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class SearchResponse : RepositoryWebResponse
	{
		/// <summary>
		/// List of objects from the return set.
		/// </summary>
		[MessageBodyMember]
		public SearchResult Result = null;
	}

	#endregion SearchResponse
}
