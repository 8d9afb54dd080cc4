/*
 * Builds HttpClient instances that send a Basic Authorization header made from the user name and
 * password given at construction, and obtains them through the base class cache.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace IxbeLix.Runtime.Engine.Logic.Actions.Http.AuthenticationProviders
{
    internal class BasicAuthenticationProvider : AuthenticationProviderBase
    {
        private readonly string _userName;
        private readonly string _password;

        internal BasicAuthenticationProvider(string userName, string password)
        {
            _userName = userName;
            _password = password;
        }

        public override HttpClient BuildHttpClient(HttpServiceRequest request)
        {
            Func<HttpClient> buildClient = () =>
            { 
                var client = new HttpClient(GetHttpClientHandler(request));
                // The header value is Base64 of ASCII "user:password". For example, user "a" and
                // password "b" give "a:b", which encodes to "YTpi". Characters outside ASCII are
                // encoded as '?'.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.ASCII.GetBytes(_userName + ":" + _password)));
                client.BaseAddress = request.BaseUri;
                // The default for int is zero, which leaves the HttpClient default timeout in
                // place.
                if (request.Timeout != default)
                    client.Timeout = TimeSpan.FromSeconds(request.Timeout);

                return client;
            };

            return GetOrAddHttpClient(request.ServiceSettings, request.Timeout, buildClient);
        }
    }
}
