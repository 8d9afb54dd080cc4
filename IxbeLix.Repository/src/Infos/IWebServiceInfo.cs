/*
 * Describes a web service data source. It holds the service and port names, the WSDL URI with an
 * override and an embedded-WSDL flag, the retry count, timeout, certificate path, operations and
 * embedded schemas.
 */
using System.Web.Services.Description;
using System.Xml.Serialization;

using IxbeLix.Repository.EndPoints;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;
using System.Xml.Schema;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IWebServiceInfo : IDataInfo
    {
      string PortName { get; }
      int RetryCount { get; }
      string ServiceName { get; }
      string X509CertificatePath { get; }
      /// <summary>
      /// The timeout is an int in milliseconds, unlike the TimeSpan used for the rule application's
      /// execution timeout.
      /// </summary>
      int TimeoutInMs { get; }
      string WsdlUri { get; }
      string ServiceUriOverride { get; }
      IWebServiceInfoOperationsCollection Operations { get; }
      bool Operations_HasMembers { get; }
      bool UseEmbeddedWsdl { get; }
      IWebServiceInfoEmbeddedSchemaInfosCollection EmbeddedSchemaInfos { get; }
      bool EmbeddedSchemaInfos_HasMembers { get; }

    }
}
#pragma warning restore 1591
