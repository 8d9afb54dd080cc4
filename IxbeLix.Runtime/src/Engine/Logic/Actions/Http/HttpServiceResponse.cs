/*
 * Holds the outcome of one HTTP service call: content, media type, status and reason, raw header
 * collections, the originating request, a timestamp, any exception and the retry count. It is
 * marked serializable and implements the data query cache item interface, so a response can be
 * stored as a cache item. Flattened string views of the status, reason and headers back the nested
 * Expressions class, which builds expression tree nodes that read these values from a response.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.Data.Caching;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;

namespace IxbeLix.Runtime.Engine.Logic.Actions.Http
{
    [Serializable]
    internal sealed class HttpServiceResponse : IDataQueryCacheItem
    {
        public string Content { get; set; }
        public string MediaType { get; set; }
        public bool ResponseComplete { get; set; }
        public string StatusCode { get; set; }
        public string ReasonPhrase { get; set; }
        public HttpResponseHeaders ResponseHeaders { get; set; }
        public HttpContentHeaders ContentHeaders { get; set; }
        public HttpServiceRequest Request { get; set; }
        public DateTime Timestamp { get; set; }
        public object Exception { get; set; }
        public int RetryAttempts { get; set; }

        /// <summary>
        /// Returns the body text, so converting a response to a string yields its content, which
        /// may be null.
        /// </summary>
        public override string ToString()
        {
            return Content;
        }

        /// <summary>
        /// GetStatusCode and GetReasonPhrase are read-only aliases of StatusCode and ReasonPhrase,
        /// and the Expressions class binds to these getters instead of the settable properties.
        /// </summary>
        public string GetStatusCode
        {
            get { return StatusCode; }
        }

        public string GetReasonPhrase
        {
            get { return ReasonPhrase; }
        }

        /// <summary>
        /// Merges response and content headers into one text block sorted by header name, with one
        /// "Name: v1,v2" line per header; either collection may be null. For example, Date,
        /// Cache-Control with no-cache and no-store, and Content-Type text/html come out as
        /// Cache-Control: no-cache,no-store, then Content-Type: text/html, then Date.
        /// </summary>
        public string GetResponseHeaders
        {
            get
            {
                var headersString = new StringBuilder();
                // SortedList orders keys with the default string comparer and throws
                // ArgumentException on a duplicate key, so a header name present in both
                // collections throws.
                var sortedHeaderList = new SortedList<string, string>();
                if (ResponseHeaders != null)
                {
                    foreach (var header in ResponseHeaders)
                    {
                        // Several values for one header are joined with commas and no spaces.
                        sortedHeaderList.Add(header.Key, String.Join(",", header.Value));
                    }
                }

                if (ContentHeaders != null)
                {
                    foreach (var header in ContentHeaders)
                    {
                        sortedHeaderList.Add(header.Key, String.Join(",", header.Value));
                    }
                }

                foreach (var header in sortedHeaderList)
                {
                    // Environment.NewLine ends every line, including the last one.
                    headersString.Append(header.Key + ": " + header.Value + Environment.NewLine);
                }

                return headersString.ToString();
            }
        }

        /// <summary>
        /// Builds expression tree nodes that read a response's values, using PropertyInfo objects
        /// captured once in the static constructor.
        /// </summary>
        public static class Expressions
        {
            static readonly PropertyInfo RequestPropertyInfo;
            static readonly PropertyInfo ContentTypePropertyInfo;
            static readonly PropertyInfo StatusCodePropertyInfo;
            static readonly PropertyInfo ReasonPhrasePropertyInfo;
            static readonly PropertyInfo BodyPropertyInfo;
            static readonly PropertyInfo HeadersPropertyInfo;
            static readonly PropertyInfo ExceptionPropertyInfo;
            static readonly PropertyInfo RetryAttemptsPropertyInfo;
            
            static Expressions()
            {
                // Each PropertyInfo comes from a lambda body, cast to MemberExpression after
                // TypeUtils.UnwrapConversionExpression. ContentType maps to MediaType, Body to
                // Content, StatusCode and ReasonPhrase to the Get aliases, and Headers to the
                // merged header string.
                RequestPropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<HttpServiceResponse, HttpServiceRequest>>)(response => response.Request)).Body)).Member as PropertyInfo;
                ContentTypePropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<HttpServiceResponse, string>>)(response => response.MediaType)).Body)).Member as PropertyInfo;
                StatusCodePropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<HttpServiceResponse, string>>)(response => response.GetStatusCode)).Body)).Member as PropertyInfo;
                ReasonPhrasePropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<HttpServiceResponse, string>>)(response => response.GetReasonPhrase)).Body)).Member as PropertyInfo;
                BodyPropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<HttpServiceResponse, string>>)(response => response.Content)).Body)).Member as PropertyInfo;
                HeadersPropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<HttpServiceResponse, string>>)(response => response.GetResponseHeaders)).Body)).Member as PropertyInfo;
                // Exception is typed as object, so this lambda returns object.
                ExceptionPropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(
                    ((Expression<Func<HttpServiceResponse, object>>)(response => response.Exception)).Body)).Member as PropertyInfo;
                RetryAttemptsPropertyInfo = ((MemberExpression)TypeUtils.UnwrapConversionExpression(
                    ((Expression<Func<HttpServiceResponse, int>>)(response => response.RetryAttempts)).Body)).Member as PropertyInfo;
            }



            /// <summary>
            /// Wraps the given expression in a property access, so that expression's type must
            /// expose the property, as HttpServiceResponse does.
            /// </summary>
            public static Expression Request(Expression response)
            {
                return Expression.Property(response, RequestPropertyInfo);
            }

            public static Expression ContentType(Expression response)
            {
                return Expression.Property(response, ContentTypePropertyInfo);
            }

            public static Expression StatusCode(Expression response)
            {
                return Expression.Property(response, StatusCodePropertyInfo);
            }

            public static Expression ReasonPhrase(Expression response)
            {
                return Expression.Property(response, ReasonPhrasePropertyInfo);
            }

            public static Expression Body(Expression response)
            {
                return Expression.Property(response, BodyPropertyInfo);
            }

            public static Expression Headers(Expression response)
            {
                return Expression.Property(response, HeadersPropertyInfo);
            }

            /// <summary>
            /// The resulting node has type object, whatever exception was stored.
            /// </summary>
            public static Expression Exception(Expression response)
            {
                return Expression.Property(response, ExceptionPropertyInfo);
            }

            /// <summary>
            /// The resulting node has type int and reads the count kept in RetryAttempts.
            /// </summary>
            public static Expression RetryAttempts(Expression response)
            {
                return Expression.Property(response, RetryAttemptsPropertyInfo);
            }
        }
    }
}
