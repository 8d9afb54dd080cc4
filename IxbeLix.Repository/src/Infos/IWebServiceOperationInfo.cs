/*
 * A named web service operation with its own certificate path, separate from the one on the
 * service.
 */
using System.ServiceModel;
using IxbeLix.Repository.EndPoints;
using System.Security.Cryptography.X509Certificates;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IWebServiceOperationInfo : IInfo
    {
      string Name { get; }
      string X509CertificatePath { get; }

    }
}
#pragma warning restore 1591
