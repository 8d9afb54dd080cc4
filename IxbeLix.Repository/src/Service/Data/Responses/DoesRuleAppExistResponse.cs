using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region DoesRuleAppExistResponse

	/// <summary>
	/// Rule app and label response object.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class DoesRuleAppExistResponse : RepositoryWebResponse
	{
		#region Response Members

		/// <summary>
		/// Whether the given rule app or label exists.
		/// </summary>
		[MessageBodyMember]
		public bool Exist;

		#endregion
	}

	#endregion DoesRuleAppExistResponse
}
