/*
 * Shared base for the authentication providers, which cache built HttpClient instances and create
 * their message handler. A subclass's BuildHttpClient wraps construction in a delegate and passes
 * it to GetOrAddHttpClient. That method runs the delegate only when no client is stored under a
 * key made from the REST service settings plus the timeout; without settings it builds a new
 * client on every call.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using IxbeLix.Repository;
using IxbeLix.Runtime.Engine.Data.Caching;
using IxbeLix.Runtime.Engine.Data.Rest;

namespace IxbeLix.Runtime.Engine.Logic.Actions.Http.AuthenticationProviders
{
    internal abstract class AuthenticationProviderBase : IAuthenticationProvider
    {
        public abstract HttpClient BuildHttpClient(HttpServiceRequest request);

        protected static HttpClient GetOrAddHttpClient(RestServiceSettings restServiceSettings, int timeout, Func<HttpClient> getClient)
        {
            if (restServiceSettings != null)
            {
                var cache = DataQueryCacheFactory.GetCache();
                // With timeout 30 the key reads
                // "HC:root:type:user:passwordhash:domain:certpath:flag:30". An entry lives 365
                // days, and the cached client keeps the base address, handler and headers of the
                // request that created it.
                var client = cache.GetOrAdd(CreateCacheKey(restServiceSettings) + ":" + timeout, getClient, TimeSpan.FromDays(365));
                return client;
            }

            return getClient();
        }

        private static string CreateCacheKey(RestServiceSettings restServiceSettings)
        {
            // The doubled braces survive interpolation as single ones, leaving seven positional
            // placeholders for string.Format.
            var cacheKeyTemplate = $"HC:{{0}}:{{1}}:{{2}}:{{3}}:{{4}}:{{5}}:{{6}}";

            var x = string.Format(cacheKeyTemplate,
                restServiceSettings.RootUrl,
                restServiceSettings.RestServiceAuthenticationType,
                restServiceSettings.UserName,
                restServiceSettings.Password?.GetHashCode().ToString() ?? "",
                restServiceSettings.Domain,
                restServiceSettings.X509CertificatePath,
                restServiceSettings.AllowUntrustedCertificates);

            return x;
        }

        /// <summary>
        /// Every provider's handler starts here: the request certificate is attached when present,
        /// and PreAuthenticate is switched on.
        /// </summary>
        protected virtual HttpMessageHandler GetHttpClientHandler(HttpServiceRequest request)
        {
            var serviceSettings = request.ServiceSettings;

            var handler = new WebRequestHandler();

            if(request.Certificate != null)
                handler.ClientCertificates.Add(request.Certificate);

            if (serviceSettings != null && serviceSettings.AllowUntrustedCertificates)
            {
                handler.ServerCertificateValidationCallback +=
                    (sender, certificate, chain, errors) => true;
            }

            handler.PreAuthenticate = true;
            return handler;
        }
    }
}
