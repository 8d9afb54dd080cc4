/*
 * Sends one configured HTTP request with retries and reports the outcome in an HttpServiceResponse
 * rather than throwing, except when the attempts end with no recorded error. Send validates the
 * request and gets one HttpClient from the authentication provider. On each attempt it builds a
 * fresh message through GetHttpRequestMessage, which sets the method, the relative URI, a body via
 * SetContent and EncodeParameters, and headers routed by GetHeaderType. Failures are kept in a
 * local exception and the loop tries again; the last response and error go to
 * CreateHttpServiceResponse. With debug logging on, an errored response that has content also
 * writes both bodies to a temp trace file, and that file's path is attached to the exception.
 */
using System;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using System.Net;

namespace IxbeLix.Runtime.Engine.Logic.Actions.Http
{
	internal static class HttpServiceClient
	{
		private const string RestFileNameTemplate = "REST-{0}.log";

		public static async Task<HttpServiceResponse> Send(HttpServiceRequest request)
		{
			// Holds the error from the latest attempt; whatever it holds when the loop ends is
			// reported, and a null here after the loop leads to the final throw.
			Exception exception = null;
			HttpResponseMessage response = null;
			int timesTried = 0;

			// Validation failures are returned, not thrown, as a response with zero attempts and
			// the exception attached; when both BaseUri and AuthenticationProvider are missing,
			// the provider message is the one kept.
			if (request == null)
			{
				exception = new ArgumentNullException("request");
			}
			else
			{
				if (request.BaseUri == null)
				{
					exception = new InvalidOperationException("Uri is required.");
				}

				if (request.AuthenticationProvider == null)
				{
					exception = new InvalidOperationException("AuthenticationProvider is required.  For unauthenticated requests use AnonymousAuthenticationProvider."); 
				}
			}

			if (exception != null)
			{
				return await CreateHttpServiceResponse(request, null, exception, timesTried).ConfigureAwait(false);
			}

			// One client serves every attempt; only the request message is rebuilt.
			var client = request.AuthenticationProvider.BuildHttpClient(request);

			// timesTried starts at 0 and is incremented at the top of each pass, so
			// NumberOfRetries = 2 allows attempts 1, 2 and 3, and the loop ends once timesTried
			// reaches 3.
			while (timesTried <= request.NumberOfRetries)
			{
				try
				{
					timesTried++;
					// A new message is needed for each attempt because HttpClient refuses to send
					// the same HttpRequestMessage twice; errors while building it, such as a
					// header the collection rejects, fall to the outer catch and count as a failed
					// attempt.
					var httpRequestMessage = GetHttpRequestMessage(request);

					try
					{
						// The send starts before the WaitForResponse check, so fire-and-forget
						// requests still go out; the task is not awaited and the caller gets
						// ResponseComplete = false with no status or content.
						var responseTask = client.SendAsync(httpRequestMessage);

						// if we are not waiting for a response then just return
						if (!request.WaitForResponse)
						{
							return new HttpServiceResponse {
								ResponseComplete = false
							};
						}

						response = await responseTask.ConfigureAwait(false);
						// A successful send clears the error left by an earlier failed attempt.
						exception = null;
					}
					catch (HttpRequestException ex)
					{
						// Only a WebException inner exception becomes an error; otherwise
						// GetHttpRequestException returns null and this attempt leaves no recorded
						// error.
						exception = GetHttpRequestException(request, ex);
						// continue with retry loop
						continue;
					}
					catch (TimeoutException)
					{
						// A timeout is recorded only on the last allowed attempt; earlier timeouts
						// retry and keep any previous error.
						if (timesTried > request.NumberOfRetries)
						{
							exception = EngineExceptionFactory.WebServiceTimeoutException(request.BaseUri.AbsoluteUri, (request.Timeout * 1000).ToString(), request.NumberOfRetries.ToString());
						}

						continue;
					}
					catch (TaskCanceledException)
					{
						// HttpClient signals its own timeout as a TaskCanceledException, so this
						// case is handled the same way as TimeoutException.
						if (timesTried > request.NumberOfRetries)
						{
							exception = EngineExceptionFactory.WebServiceTimeoutException(request.BaseUri.AbsoluteUri, (request.Timeout * 1000).ToString(), request.NumberOfRetries.ToString());
						}

						continue;
					}
					catch (Exception)
					{
						// Any other exception retries without changing the recorded error; if
						// every attempt ends here, exception stays null and the method throws
						// after the loop.
						continue;
					}

					if (response == null)
					{
						exception = EngineExceptionFactory.WebServiceException(request.BaseUri.AbsoluteUri, "HTTP Request completed but no response was returned from the server.");
					}

					// HttpStatusCodesIndicatingSuccess must hold a range such as "200-299", so a
					// 404 falls outside and is retried while a 204 passes. Without a match the
					// groups are empty, int.Parse throws, and the outer catch wraps that exception
					// and retries.
					if (request.HaltRuleExecutionBasedOnResponseCode)
					{
						var match = Regex.Match(request.HttpStatusCodesIndicatingSuccess, @"([1-5]\d{2})-([1-5]\d{2})");

						Group firstCodeGroup = match.Groups[1];
						Group secondCodeGroup = match.Groups[2];

						int firstCode = int.Parse(firstCodeGroup.Value);
						int secondCode = int.Parse(secondCodeGroup.Value);
						int responseCode = (int)response.StatusCode;

						if (responseCode < firstCode || responseCode > secondCode)
						{
							// On the last attempt the message includes the attempt count, and
							// continue ends the loop, so this response and error are returned
							// together; on earlier attempts the next attempt's result replaces the
							// error.
							if (timesTried > request.NumberOfRetries)
							{
								exception = EngineExceptionFactory.WebServiceException(request.BaseUri.AbsoluteUri, string.Format("Server returned HTTP Status Code {0} that was outside of the accepted range. Attempted {1} times.", responseCode, timesTried));
								continue;
							}

							exception = EngineExceptionFactory.WebServiceException(request.BaseUri.AbsoluteUri, string.Format("Server returned HTTP Status Code {0} that was outside of the accepted range.", responseCode));
							continue;
						}
					}

					var httpServiceResponse = await CreateHttpServiceResponse(request, response, exception, timesTried).ConfigureAwait(false);
					return httpServiceResponse;
				}
				catch (EngineException ex)
				{
					// Errors raised by the range check or by response building land here;
					// EngineExceptions are kept as they are, and anything else is wrapped with the
					// base URI.
					exception = ex;
					continue;
				}
				catch (Exception ex)
				{
					exception = EngineExceptionFactory.WebServiceException(request.BaseUri.AbsoluteUri, "Unable to complete HTTP call", ex);
					continue;
				}
			}

			// Reached once the attempts are used up; the last response, which may be null, is
			// returned with the error.
			if (exception != null)
			{
				return await CreateHttpServiceResponse(request, response, exception, timesTried).ConfigureAwait(false);
			}

			throw EngineExceptionFactory.WebServiceCommunicationException("Unable to complete HTTP call after exhausting retries.");
		}

		private static Exception GetHttpRequestException(HttpServiceRequest request, HttpRequestException ex)
		{
			// Returns null when the inner exception is anything other than a WebException,
			// including when there is none.
			var socketException = ex.InnerException as WebException;

			if (socketException != null)
			{
				return EngineExceptionFactory.WebServiceException(request.BaseUri.AbsoluteUri, socketException.Message, socketException);
			}

			return null;
		}

		/// <summary>
		/// The exception passed in is cleared when the status is exactly 200, so an out-of-range
		/// 200 comes back without an error while a 404 keeps it. RetryAttempts receives the number
		/// of attempts made, not the number of retries.
		/// </summary>
		private static async Task<HttpServiceResponse> CreateHttpServiceResponse(HttpServiceRequest request, HttpResponseMessage response, Exception exception, int retryAttempts)
		{
			var httpServiceResponse = new HttpServiceResponse
			{
				RetryAttempts = retryAttempts
			};

			var hasResponse = response != null && response.Content != null;

			if (hasResponse)
			{
				if (response.StatusCode == HttpStatusCode.OK)
				{
					exception = null;
				}

				if (response.Content.Headers.ContentType != null)
				{
					httpServiceResponse.MediaType = response.Content.Headers.ContentType.MediaType;
				}

				// The body is always read as a string, whatever its media type.
				httpServiceResponse.Content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

				if (response.Content.Headers != null)
				{
					httpServiceResponse.ContentHeaders = response.Content.Headers;
				}
			}
			else
			{
				// A placeholder message lets the code below read StatusCode, ReasonPhrase and
				// Headers without null checks; its default status is 200 OK.
				response = new HttpResponseMessage();
			}
			
			// With no response and an error, StatusCode holds the text "No response was returned."
			// and ReasonPhrase holds the error message; with no response and no error, the
			// placeholder yields "200".
			var statusCode = exception != null && !hasResponse ? "No response was returned." : ((int)response.StatusCode).ToString();
			var reasonPhrase = exception != null && !hasResponse ? exception.Message : response.ReasonPhrase;

			httpServiceResponse.StatusCode = statusCode;
			httpServiceResponse.ReasonPhrase = reasonPhrase;
			httpServiceResponse.Request = request;
			httpServiceResponse.Timestamp = DateTime.UtcNow;
			httpServiceResponse.Exception = exception;

			if (response.Headers != null && response.Headers.Any())
			{
				httpServiceResponse.ResponseHeaders = response.Headers;
			}

			// Add a link to the debug log if the HTTP action errored.
			if (exception != null && Logger.DebugLevelLoggingEnabled && request != null && !string.IsNullOrEmpty(httpServiceResponse.Content))
			{
				// Content is non-empty only when a real response was read, so the trace file is
				// written only for errored calls that returned a body; the file path is stored on
				// the exception under restResponseFileLink.
				exception.Data.Add("restResponseFileLink", "Additional information regarding this error can be found at " + LogBody(request, httpServiceResponse) + ",");
			}

			return httpServiceResponse;
		}

		private static string LogBody(HttpServiceRequest request, HttpServiceResponse httpServiceResponse)
		{
			var builder = new StringBuilder();

			// Places the URL, the request body and the response body each under its own label,
			// with blank lines between them.
			builder.Append(string.Format("Request URL: {0}{1}{2}{3}Request Body: {4}{5}{6}{7}Response Body: {8}{9}",
												Environment.NewLine,
												request.BaseUri,
												Environment.NewLine,
												Environment.NewLine,
												Environment.NewLine,
												request.Body,
												Environment.NewLine,
												Environment.NewLine,
												Environment.NewLine,
												httpServiceResponse.Content
												)
					);

			// Each call asks for a fresh random file name, so later errors get their own trace
			// files.
			var filePath = GetRestTracingFilePath();

			var writer = File.CreateText(filePath);
			try
			{
				writer.Write(builder);
				writer.Flush();
			}
			finally
			{
				writer.Close();
			}

			return filePath;
		}

		/// <summary>
		/// Builds the name from a random GUID's hash code as eight hex digits, e.g.
		/// "REST-0F3A91C2.log", inside the temp folder for REST traces.
		/// </summary>
		private static string GetRestTracingFilePath()
		{
			return Path.Combine(TempStore.GetTempPath(TempStore.TempFileCategory.RestTrace), string.Format(RestFileNameTemplate, Guid.NewGuid().GetHashCode().ToString("X8")));
		}

		/// <summary>
		/// GET requests get no content at all; other methods always get a body, with an empty
		/// string used when Body is null.
		/// </summary>
		static void SetContent(HttpRequestMessage httpRequestMessage, HttpServiceRequest request)
		{
			if (request.Method == HttpMethod.Get)
			{
				return;
			}

			string content = request.Body ?? "";

			switch (request.Format)
			{
				case BodyFormat.Xml:
					httpRequestMessage.Content = new StringContent(content);
					httpRequestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/xml");
					break;
				case BodyFormat.Json:
					httpRequestMessage.Content = new StringContent(content);
					httpRequestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
					break;
				case BodyFormat.Form:
					httpRequestMessage.Content = EncodeParameters(content);
					httpRequestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					break;
				// A format outside the three handled here throws, and Send treats that as a failed
				// attempt.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Re-encodes "a=b&amp;c" pairs, escaping keys and values separately, e.g. "x y=1&amp;z"
		/// becomes "x%20y=1&amp;z=", and "a%26b=1" stays as it is. An empty pair still adds an
		/// '&amp;', so "a&amp;&amp;b" gives "a=&amp;&amp;b=".
		/// </summary>
		private static HttpContent EncodeParameters(string content)
		{
			StringBuilder sb = new StringBuilder();

			if (!String.IsNullOrEmpty(content))
			{
				foreach (var pair in content.Split('&'))
				{
					if (sb.Length > 0)
						sb.Append('&');

					if (!String.IsNullOrEmpty(pair))
					{
						// Splits at the first '=', so "a=b=c" gives key "a" and value "b=c", which
						// is sent as "a=b%3Dc".
						var idx = pair.IndexOf('=');
						if (idx > -1)
						{
							sb.Append(Uri.EscapeDataString(Uri.UnescapeDataString(pair.Substring(0, idx)))).Append("=").Append(Uri.EscapeDataString(Uri.UnescapeDataString(pair.Substring(idx + 1))));
						}
						else
						{
							sb.Append(Uri.EscapeDataString(Uri.UnescapeDataString(pair))).Append("=").Append(string.Empty);
						}
					}
				}
			}

			return new StringContent(sb.ToString());
		}

		private static HttpRequestMessage GetHttpRequestMessage(HttpServiceRequest request)
		{
			var httpRequestMessage = new HttpRequestMessage();

			// Setting the Method On the HttpRequestMessage
			HttpMethod httpServiceMethod = request.Method;

			// Enum values not listed keep HttpRequestMessage's default method, GET.
			switch (httpServiceMethod)
			{
				case HttpMethod.Get:
					httpRequestMessage.Method = System.Net.Http.HttpMethod.Get;
					break;
				case HttpMethod.Post:
					httpRequestMessage.Method = System.Net.Http.HttpMethod.Post;
					break;
				case HttpMethod.Put:
					httpRequestMessage.Method = System.Net.Http.HttpMethod.Put;
					break;
				case HttpMethod.Delete:
					httpRequestMessage.Method = System.Net.Http.HttpMethod.Delete;
					break;
			}

			// Setting the Url on the HttpRequestMessage
			httpRequestMessage.RequestUri = new Uri(request.RelativeUri, UriKind.Relative);

			// Setting the Content on the HttpRequestMessage
			SetContent(httpRequestMessage, request);

			// Setup the headers
			foreach (var header in request.Headers)
			{
				switch (GetHeaderType(header.HeaderName))
				{
					case HttpHeaderType.RequestHeader:
					case HttpHeaderType.NotHttpHeader: // special headers handled by HttpClient (Authorization)
						// Removing first means a header that appears twice in request.Headers ends
						// with its last value instead of carrying both values.
						if (httpRequestMessage.Headers.Contains(header.HeaderName))
							httpRequestMessage.Headers.Remove(header.HeaderName);

						httpRequestMessage.Headers.Add(header.HeaderName, header.HeaderValue);
						break;
					// A content header on a GET is skipped, since SetContent leaves Content null for
					// GET.
					case HttpHeaderType.ContentHeader:
						if (httpRequestMessage.Content == null)
							break;

						if (httpRequestMessage.Content.Headers.Contains(header.HeaderName))
							httpRequestMessage.Content.Headers.Remove(header.HeaderName);

						httpRequestMessage.Content.Headers.Add(header.HeaderName, header.HeaderValue);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return httpRequestMessage;
		}

		// There are two types of headers the ones we stuff in the Header Collection and the ones we stuff in the Content Collection.
		private static HttpHeaderType GetHeaderType(string headerName)
		{
			// Header names are matched case-sensitively, and unknown names default to
			// RequestHeader; a name listed twice in KnownHeaders makes SingleOrDefault throw.
			return KnownHttpHeader.KnownHeaders
				.Where(knownHeader => knownHeader.Name == headerName)
				.Select(knownHeader => knownHeader.HeaderType)
				.DefaultIfEmpty(HttpHeaderType.RequestHeader)
				.SingleOrDefault();
		}
	}
}
