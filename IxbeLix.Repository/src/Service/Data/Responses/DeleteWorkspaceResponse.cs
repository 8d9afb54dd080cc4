using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
    /// <summary>
    /// The response to a delete workspace request.
    /// </summary>
    [XmlType(Namespace = "http://schemas.example/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://schemas.example/XmlSchema/Schema")]
	public class DeleteWorkspaceResponse : RepositoryWebResponse
	{
		/// <summary>
		/// Rule app XML.
		/// </summary>
		[MessageBodyMember]
		public DefXml RuleAppXml = DefXml.None;
	}
}
