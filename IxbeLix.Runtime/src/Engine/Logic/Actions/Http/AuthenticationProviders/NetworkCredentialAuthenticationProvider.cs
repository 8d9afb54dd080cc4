/*
 * Builds HttpClient instances whose handler carries a NetworkCredential made from the user name,
 * password and domain given at construction, so the handler answers server authentication
 * challenges with them. Clients are created through the base class cache, keyed on the service
 * settings and the timeout.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace IxbeLix.Runtime.Engine.Logic.Actions.Http.AuthenticationProviders
{
    internal class NetworkCredentialAuthenticationProvider : AuthenticationProviderBase
    {
        private string _userName;
        private string _password;
        private string _domain;
        /// <summary>
        /// The constructor sets this to false, so the explicit credential branch below is the one
        /// that runs.
        /// </summary>
        private bool _useDefaultCredentials;

        public NetworkCredentialAuthenticationProvider(string userName, string password, string domain)
        {
            _userName = userName;
            _password = password;
            _domain = domain;
            _useDefaultCredentials = false;
        }

        /// <summary>
        /// Extends the base handler instead of replacing it, so the client certificate and
        /// PreAuthenticate settings stay. The base returns a WebRequestHandler, which derives from
        /// HttpClientHandler, so the cast yields that handler.
        /// </summary>
        protected override HttpMessageHandler GetHttpClientHandler(HttpServiceRequest request)
        {
            var handler = base.GetHttpClientHandler(request) as HttpClientHandler;

            if (handler == null)
                return handler;

            if (_useDefaultCredentials)
            {
                handler.UseDefaultCredentials = true;
            }
            else
            {
                handler.Credentials = new NetworkCredential(_userName, _password, _domain);
            }

            return handler;
        }

        public override HttpClient BuildHttpClient(HttpServiceRequest request)
        {
            Func<HttpClient> buildClient = () =>
            {
                var client = new HttpClient(GetHttpClientHandler(request))
                { BaseAddress = request.BaseUri };
                if (request.Timeout != default(int))
                    client.Timeout = TimeSpan.FromSeconds(request.Timeout);

                return client;
            };

            return GetOrAddHttpClient(request.ServiceSettings, request.Timeout, buildClient);
        }
    }
}
