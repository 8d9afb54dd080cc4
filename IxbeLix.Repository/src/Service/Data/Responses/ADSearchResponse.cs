using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region ADSearchResponse

	/// <summary>
	/// Active Directory search response object.
	/// </summary>
	[XmlType(Namespace = "http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class ADSearchResponse : RepositoryWebResponse
	{
		/// <summary>
		/// List of objects from the return set.
		/// </summary>
		[MessageBodyMember]
		public ADSearchResults Result = null;
	}

	#endregion ADSearchResponse
}
