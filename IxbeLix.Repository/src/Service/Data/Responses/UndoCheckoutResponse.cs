using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region UndoCheckoutResponse

	/// <summary>
	/// Undo Checkout Response object.
	/// </summary>
    [XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public class UndoCheckoutResponse : RepositoryWebResponse
	{
        /// <summary>
        /// Rule app XML.
        /// </summary>
        [MessageBodyMember]
        public DefXml RuleAppXml = DefXml.None;

       
    }

	#endregion UndoCheckoutResponse
}
