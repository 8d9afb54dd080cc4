using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Requests;

namespace IxbeLix.Repository.Service.Data.Requests
{
	#region ADSearchRequest

	/// <summary>
	/// Active Directory search request object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class ADSearchRequest : RepositoryWebRequest
	{
		/// <summary>
		/// Search criteria
		/// </summary>
		[MessageBodyMember]
		public ADSearchCriteria Criteria;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ADSearchRequest() { }

		/// <summary>
		/// Construct a request with specific criteria.
		/// </summary>
		/// <param name="criteria">Criteria to which search results should conform.</param>
		internal ADSearchRequest(ADSearchCriteria criteria)
		{
			// Internal, so outside callers build the request with the public constructor and set
			// Criteria themselves.
			Criteria = criteria;
		}
	}

	#endregion ADSearchRequest
}
