/*
 * Carries everything needed for one call to an HTTP service: address, method, headers, body,
 * timeout in seconds, retry count, success rules and an optional client certificate.
 * Authentication providers read BaseUri, Timeout, Certificate and ServiceSettings to build or
 * fetch a cached HttpClient. The nested Expressions class turns selected properties into
 * expression tree nodes, so compiled expression trees can read a request through property metadata
 * taken from lambdas.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using IxbeLix.Runtime.Engine.Data.Rest;
using IxbeLix.Runtime.Engine.Logic.Actions.Http.AuthenticationProviders;

namespace IxbeLix.Runtime.Engine.Logic.Actions.Http
{
    internal sealed class HttpServiceRequest
    {
        /// <summary>
        /// When this is null, providers build a new HttpClient for each request instead of using
        /// the cache.
        /// </summary>
        public RestServiceSettings ServiceSettings { get; set; }
        public IAuthenticationProvider AuthenticationProvider { get; set; }

        public Uri BaseUri { get; set; }
        public string RelativeUri { get; set; }
        public HttpMethod Method { get; set; }
        public HttpHeader[] Headers { get; set; }
        public string Body { get; set; }
        public BodyFormat Format { get; set; }
        /// <summary>
        /// Seconds; zero keeps the HttpClient default.
        /// </summary>
        public int Timeout { get; set; }
        public int NumberOfRetries { get; set; }
        public bool WaitForResponse { get; set; }
        public string HttpStatusCodesIndicatingSuccess { get; set; }
        public bool HaltRuleExecutionBasedOnResponseCode { get; set; }
        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Writes one "Name: Value" line per header; for example, Accept with application/json
        /// gives "Accept: application/json" followed by a newline. Headers must be set, because a
        /// null array throws here.
        /// </summary>
        public string GetRequestHeaders
        {
            get
            {
                var retVal = new StringBuilder();
                foreach (var header in Headers)
                {
                    retVal.Append(header.HeaderName).Append(": ").AppendLine(header.HeaderValue);
                }

                return retVal.ToString();
            }
        }

        public static class Expressions
        {
            static readonly PropertyInfo UriPropertyInfo;
            static readonly PropertyInfo HeadersPropertyInfo;
            static readonly PropertyInfo BodyPropertyInfo;
            static readonly PropertyInfo RetriesPropertyInfo;

            static Expressions()
            {
                // Each PropertyInfo is read from a lambda's body, so a property rename stays
                // checked by the compiler. Headers maps to the formatted GetRequestHeaders string,
                // not to the array.
                UriPropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<HttpServiceRequest, Uri>>)(request => request.BaseUri)).Body)).Member as PropertyInfo;
                HeadersPropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<HttpServiceRequest, string>>)(request => request.GetRequestHeaders)).Body)).Member as PropertyInfo;
                BodyPropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<HttpServiceRequest, string>>)(request => request.Body)).Body)).Member as PropertyInfo;
                RetriesPropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(
                    ((Expression<Func<HttpServiceRequest, int>>)(request => request.NumberOfRetries)).Body)).Member as PropertyInfo;
            }

            /// <summary>
            /// Each of these returns a property access node on the given expression, whose type
            /// must be HttpServiceRequest or expose the same property.
            /// </summary>
            public static Expression Uri(Expression request)
            {
                return Expression.Property(request, UriPropertyInfo);
            }

            public static Expression Headers(Expression request)
            {
                return Expression.Property(request, HeadersPropertyInfo);
            }

            public static Expression Body(Expression request)
            {
                return Expression.Property(request, BodyPropertyInfo);
            }

            public static Expression Retries(Expression request)
            {
                return Expression.Property(request, RetriesPropertyInfo);
            }
        }
    }
}
