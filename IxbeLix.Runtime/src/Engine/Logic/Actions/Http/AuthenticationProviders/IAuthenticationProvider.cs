/*
 * Builds an HttpClient set up for a given HTTP service request.
 */
using System.Net.Http;

namespace IxbeLix.Runtime.Engine.Logic.Actions.Http.AuthenticationProviders
{
	internal interface IAuthenticationProvider
	{
		HttpClient BuildHttpClient(HttpServiceRequest request);
	}
}
