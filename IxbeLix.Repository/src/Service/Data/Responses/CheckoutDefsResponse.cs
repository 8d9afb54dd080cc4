using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	#region CheckoutDefsResponse

	/// <summary>
	/// Represents a Web Service response from a Check Out Rule App Defs request.
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
    public class CheckoutDefsResponse : RepositoryWebResponse
	{
		/// <summary>
		/// List of defs checked out.
		/// </summary>
		[MessageBodyMember]
		public List<Def> CheckedOutDefs;
	}

	#endregion CheckoutDefsResponse
}
