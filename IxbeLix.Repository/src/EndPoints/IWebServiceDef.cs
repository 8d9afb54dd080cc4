/*
 * Settings for a web service endpoint: its operations, service and port names, and WSDL address.
 */
namespace IxbeLix.Repository.EndPoints
{
    public interface IWebServiceDef
    {
        WebServiceDef.OperationDefCollection Operations { get; set; }
        string ServiceName { get; set; }
        string PortName { get; set; }
        string WsdlUri { get; set; }
    }
}
