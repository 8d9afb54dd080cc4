/*
 * Service settings: root URL, authentication type, user name, password and domain, certificate
 * path and password, and a flag for untrusted certificates.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IRestServiceInfo : IDataInfo, IInfo, Info
    {
        string RootUrl { get; }

        RestServiceAuthenticationType RestServiceAuthenticationType { get; }

        string Username { get; }

        string Password { get; }

        string Domain { get; }

        string X509CertificatePath { get; }

        string X509CertificatePassword { get; }

        bool AllowUntrustedCertificates { get; }
    }
}
