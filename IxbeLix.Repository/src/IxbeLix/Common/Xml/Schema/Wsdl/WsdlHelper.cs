using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using IxbeLix.Common.Logging;

namespace IxbeLix.Common.Xml.Schema.Wsdl
{
	/// <summary>
	/// Downloads WSDL and XSD documents.
	/// </summary>
	public static class WsdlHelper
	{
		/// <summary>
		/// Downloads the document, trying again up to retry more times when the request fails.
		/// A certificate file, when given, is sent as client certificate; with
		/// ignoreCertificateValidation the server's certificate is accepted unchecked. Each
		/// failed try is logged. The returned stream holds the whole document.
		/// </summary>
		public static Stream GetRemoteWsdlStream(Uri wsdlUri, string x509CertificatePath, TimeSpan timeout, int retry, LogEventSource logSource, bool ignoreCertificateValidation)
		{
			int attempt = 0;
			while (true)
			{
				try
				{
					var request = (HttpWebRequest)WebRequest.Create(wsdlUri);
					request.Timeout = (int)Math.Min(int.MaxValue, Math.Max(0, timeout.TotalMilliseconds));
					request.ReadWriteTimeout = request.Timeout;
					request.Credentials = CredentialCache.DefaultCredentials;
					if (!string.IsNullOrEmpty(x509CertificatePath))
						request.ClientCertificates.Add(new X509Certificate(x509CertificatePath));
					if (ignoreCertificateValidation)
						request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;

					using (var response = request.GetResponse())
					using (var responseStream = response.GetResponseStream())
					{
						var result = new MemoryStream();
						responseStream.CopyTo(result);
						result.Position = 0;
						return result;
					}
				}
				catch (WebException e)
				{
					attempt++;
					if (logSource != null)
					{
						// Only scheme, host and path are logged, so no credentials in the query are.
						logSource.Log(typeof(WsdlHelper).FullName, new LogEventArgs(LogLevel.Warn,
							string.Format("Download of '{0}://{1}{2}' failed (attempt {3} of {4}): {5}",
								wsdlUri.Scheme, wsdlUri.Host, wsdlUri.AbsolutePath, attempt, retry + 1, e.Message)));
					}
					if (attempt > retry)
						throw;
				}
			}
		}
	}
}
