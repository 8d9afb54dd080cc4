/*
 * Settings for a REST endpoint: root URL, authentication type, user name, password, domain and
 * X509 certificate, all readable and writable.
 */
namespace IxbeLix.Repository.EndPoints
{
    public interface IRestServiceDef
    {
        string RootUrl { get; set; }
        RestServiceAuthenticationType AuthenticationType { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        string Domain { get; set; }
        string X509Certificate { get; set; }
    }
}
