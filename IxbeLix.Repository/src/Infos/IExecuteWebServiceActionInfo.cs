/*
 * Action info naming an operation on a web service endpoint. It has four collections: arguments,
 * result mappings, SOAP input headers and SOAP output headers, each paired with its own
 * has-members flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteWebServiceActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        string OperationName { get; }

        IWebServiceInfo WebServiceEndPoint { get; }

        IExecuteWebServiceActionInfoArgumentsCollection Arguments { get; }

        bool Arguments_HasMembers { get; }

        IExecuteWebServiceActionInfoResultMappingsCollection ResultMappings { get; }

        bool ResultMappings_HasMembers { get; }

        /// <summary>
        /// Input and output SOAP headers use separate collection types, so each direction is read
        /// on its own.
        /// </summary>
        IExecuteWebServiceActionInfoSoapInputHeadersCollection SoapInputHeaders { get; }

        bool SoapInputHeaders_HasMembers { get; }

        IExecuteWebServiceActionInfoSoapOutputHeadersCollection SoapOutputHeaders { get; }

        bool SoapOutputHeaders_HasMembers { get; }
    }
}
