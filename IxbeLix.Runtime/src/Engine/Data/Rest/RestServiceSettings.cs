/*
 * Mutable working copy of a REST service's connection settings, taken from IRestServiceInfo. The
 * name is fixed. The root URL, certificate trust, authentication and certificate path can each be
 * overridden for this copy. Username, password and domain are always replaced together with the
 * authentication type.
 */
namespace IxbeLix.Runtime.Engine.Data.Rest
{
	internal sealed class RestServiceSettings
	{
		public RestServiceSettings(IxbeLix.Repository.Infos.IRestServiceInfo restServiceInfo)
		{
			this.Name = restServiceInfo.Name;
			this.RootUrl = restServiceInfo.RootUrl;
			this.RestServiceAuthenticationType = restServiceInfo.RestServiceAuthenticationType;
			this.UserName = restServiceInfo.Username;
			this.Password = restServiceInfo.Password;
			this.Domain = restServiceInfo.Domain;
			this.X509CertificatePath = restServiceInfo.X509CertificatePath;
			this.X509CertificatePassword = restServiceInfo.X509CertificatePassword;
			this.AllowUntrustedCertificates = restServiceInfo.AllowUntrustedCertificates;
		}

		public string Name { get; }

		public string RootUrl { get; private set; }

		public IxbeLix.Repository.RestServiceAuthenticationType RestServiceAuthenticationType { get; private set; }

		public string UserName { get; private set; }

		public string Password { get; private set; }

		public string Domain { get; private set; }

		public string X509CertificatePath { get; private set; }

		public string X509CertificatePassword { get; private set; }

		public bool AllowUntrustedCertificates { get; private set; }

		public void OverrideRootUrl(string rootUrl)
		{
			this.RootUrl = rootUrl;
		}

		public void OverrideAllowUntrustedCertificates(bool allowUntrustedCertificates)
		{
			this.AllowUntrustedCertificates = allowUntrustedCertificates;
		}

		public void OverrideAuthentication(string restServiceAuthenticationType, string userName, string password, string domain)
		{
			IxbeLix.Repository.RestServiceAuthenticationType restServiceAuthenticationType2;
			// Matching ignores case. As with any Enum.TryParse, a numeric string such as "7" also
			// succeeds even if no member has that value.
			if (!System.Enum.TryParse<IxbeLix.Repository.RestServiceAuthenticationType>(restServiceAuthenticationType, true, out restServiceAuthenticationType2))
			{
				// Throws before any field changes, so a failed call leaves the old authentication
				// in place. The unparsed text is passed as the parameter name.
				throw new System.ArgumentOutOfRangeException(restServiceAuthenticationType);
			}
			this.RestServiceAuthenticationType = restServiceAuthenticationType2;
			this.UserName = userName;
			this.Password = password;
			this.Domain = domain;
		}

		public void OverrideX509CertificatePath(string x509CertificatePath, string x509CertificatePassword)
		{
			// Path and password are always set together, so passing null for the password sets it
			// to null.
			this.X509CertificatePath = x509CertificatePath;
			this.X509CertificatePassword = x509CertificatePassword;
		}
	}
}
