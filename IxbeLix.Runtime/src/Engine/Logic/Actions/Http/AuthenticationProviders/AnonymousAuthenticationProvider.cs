/*
 * Builds an HttpClient that carries no credentials of its own, only the base handler's setup, and
 * lets the shared cache create it so requests with equal service settings and timeout reuse one
 * client.
 */
using System;
using System.Net.Http;

namespace IxbeLix.Runtime.Engine.Logic.Actions.Http.AuthenticationProviders
{
    internal class AnonymousAuthenticationProvider : AuthenticationProviderBase
    {
        public override HttpClient BuildHttpClient(HttpServiceRequest request)
        {
            Func<HttpClient> buildClient = () =>
            {
                var client = new HttpClient(GetHttpClientHandler(request))
                { BaseAddress = request.BaseUri };

                // Zero keeps HttpClient's own default timeout; any other value is read as seconds.
                if (request.Timeout != 0)
                    client.Timeout = TimeSpan.FromSeconds(request.Timeout);

                return client;
            };

            return GetOrAddHttpClient(request.ServiceSettings, request.Timeout, buildClient);
        }
    }
}
