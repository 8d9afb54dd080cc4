/*
 * Mutable working copy of one REST operation's settings, filled from its IRestOperationInfo. The
 * constructor copies the plain values and builds the header array. The Override methods then
 * change the URI template, body or headers for this copy only, and RevertHeader restores one
 * header's value from a definition. Headers start sorted by name, but headers added later by
 * OverrideHeader go on the end.
 */
using System.Linq;

namespace IxbeLix.Runtime.Engine.Data.Rest
{
	internal sealed class RestOperationSettings
	{
		public RestOperationSettings(IxbeLix.Repository.Infos.IRestOperationInfo operationInfo)
		{
			this.UriTemplate = operationInfo.UriPrototype;
			this.Body = operationInfo.BodyPrototype;
			this.BodyFormat = operationInfo.BodyFormat;
			this.Verb = operationInfo.Verb;
			// The info gives whole seconds, so 30 becomes 00:00:30.
			this.Timeout = System.TimeSpan.FromSeconds(operationInfo.Timeout);
			this.NumberOfRetries = operationInfo.NumberOfRetries;
			this.HaltRuleExecutionBasedOnResponseCode = operationInfo.HaltRuleExecutionBasedOnResponseCode;
			this.HttpStatusCodesIndicatingSuccess = operationInfo.HttpStatusCodesIndicatingSuccess;
			this.CacheDuration = operationInfo.CacheDuration;
			this.Headers = RestOperationSettings.CreateEscapedNameHeaders(operationInfo);
		}

		/// <summary>
		/// Sorts headers by name with the default string comparer and runs each value through
		/// ParsePlaceholderTokenString. Its out text becomes the header value, and its return value
		/// is not read.
		/// </summary>
		private static HttpHeader[] CreateEscapedNameHeaders(IxbeLix.Repository.Infos.IRestOperationInfo operationInfo)
		{
			return operationInfo.Headers
                .OrderBy((IxbeLix.Repository.Infos.IRestOperationHeaderInfo header) => header.Name)
				.Select(delegate(IxbeLix.Repository.Infos.IRestOperationHeaderInfo header)
				{
					string text;
					IxbeLix.Repository.PlaceholderTokenString.ParsePlaceholderTokenString(header.Value, out text);
					return new HttpHeader(header.Name, text);
				}).ToArray<HttpHeader>();
		}

		public string UriTemplate { get; private set; }

		public string Body { get; private set; }

		public IxbeLix.Repository.RestOperationBodyFormat BodyFormat { get; }

		public IxbeLix.Repository.RestOperationVerb Verb { get; }

		public System.TimeSpan Timeout { get; }

		public int NumberOfRetries { get; }

		public bool HaltRuleExecutionBasedOnResponseCode { get; }

		public string HttpStatusCodesIndicatingSuccess { get; }

		public System.TimeSpan CacheDuration { get; }

		public HttpHeader[] Headers { get; private set; }

		public void OverrideUriTemplate(string uriTemplate)
		{
			this.UriTemplate = uriTemplate;
		}

		public void OverrideBody(string body)
		{
			this.Body = body;
		}

		public void OverrideHeaders(System.Collections.Generic.IEnumerable<HttpHeader> headers)
		{
			this.Headers = headers
				.OrderBy((HttpHeader header) => header.HeaderName)
				.Select(delegate(HttpHeader header)
				{
					string text;
					IxbeLix.Repository.PlaceholderTokenString.ParsePlaceholderTokenString(header.HeaderValue, out text);
					return new HttpHeader(header.HeaderName, text);
				}).ToArray<HttpHeader>();
		}

		public void OverrideHeaders(IxbeLix.Repository.Infos.IRestOperationInfo restOperationInfo)
		{
			this.Headers = RestOperationSettings.CreateEscapedNameHeaders(restOperationInfo);
		}

		public void OverrideHeader(string headerName, string headerValue)
		{
			// Header names match ordinally and case-sensitively, so "Accept" and "accept" are
			// separate headers.
			HttpHeader httpHeader = this.Headers.FirstOrDefault((HttpHeader h) => h.HeaderName.Equals(headerName, System.StringComparison.Ordinal));
			string text;
			IxbeLix.Repository.PlaceholderTokenString.ParsePlaceholderTokenString(headerValue, out text);
			// A new header is appended by copying into an array one element longer. For example,
			// [A, C] plus B gives [A, C, B], which is unsorted.
			if (httpHeader == null)
			{
				HttpHeader[] array = new HttpHeader[this.Headers.Length + 1];
				this.Headers.CopyTo(array, 0);
				array[this.Headers.Length] = new HttpHeader(headerName, text);
				this.Headers = array;
				return;
			}
			// An existing header object is changed in place, so anything holding that object sees
			// the new value.
			httpHeader.HeaderValue = text;
		}

		/// <summary>
		/// If the definition has no header of that name, nothing changes, so a header added by
		/// OverrideHeader stays.
		/// </summary>
		public void RevertHeader(string headerName, IxbeLix.Repository.Infos.IRestOperationInfo restOperationInfo)
		{
			IxbeLix.Repository.Infos.IRestOperationHeaderInfo restOperationHeaderInfo = restOperationInfo.Headers.FirstOrDefault((IxbeLix.Repository.Infos.IRestOperationHeaderInfo h) => h.Name.Equals(headerName, System.StringComparison.Ordinal));
			if (restOperationHeaderInfo != null)
			{
				this.OverrideHeader(headerName, restOperationHeaderInfo.Value);
			}
		}
	}
}
