using System;
using System.Runtime.Serialization;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Web
{
	/// <summary>
	/// Raised while building a SOAP proxy from service metadata; the message tells which
	/// <see cref="SoapProxyError"/> occurred.
	/// </summary>
	[Serializable]
	public class SoapProxyException : RuleException
	{
		public SoapProxyException(SoapProxyError error)
			: base(GetMessage(error))
		{
		}

		protected SoapProxyException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		private static string GetMessage(SoapProxyError error)
		{
			switch (error)
			{
				case SoapProxyError.CannotLoadProxyTypeForWebService:
					return "The proxy type for the web service could not be loaded.";
				case SoapProxyError.WsdlMetadataMustContainOnlyOneEndpoint:
					return "The WSDL metadata must contain exactly one endpoint.";
				default:
					return "SOAP proxy error: " + error;
			}
		}
	}
}
