/*
 * Error codes for a SOAP proxy; the first member, value 0, is the default.
 */
namespace IxbeLix.Repository.Web
{
	public enum SoapProxyError
	{
		CannotLoadProxyTypeForWebService,
		WsdlMetadataMustContainOnlyOneEndpoint,
	}
}
