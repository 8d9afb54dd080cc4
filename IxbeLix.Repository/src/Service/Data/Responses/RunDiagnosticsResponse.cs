/*
 * Returns the DiagnosticInfo from a diagnostics run to the client as the message body, on top of
 * the shared RepositoryWebResponse fields.
 */
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
	/// <summary>
	/// Represents a Web Service response from a RunDiagnostics request
	/// </summary>
	[XmlType(Namespace="http://schemas.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://schemas.example/XmlSchema/Schema")]
	public sealed class RunDiagnosticsResponse : RepositoryWebResponse
	{
		/// <summary>
		/// Stays null unless a caller sets it.
		/// </summary>
		[MessageBodyMember]
		public DiagnosticInfo Info = null;

		/// <summary>
		/// Leaves Info null, which XML serialization needs in order to build the object.
		/// </summary>
		public RunDiagnosticsResponse() {}

		public RunDiagnosticsResponse(DiagnosticInfo info)
		{
			Info = info;
		}
	}
}
