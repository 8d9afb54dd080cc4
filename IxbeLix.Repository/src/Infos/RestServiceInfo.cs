/*
 * Turns a REST service definition into a RestServiceInfo registered in the rule app's DataInfos.
 * LoadRestServiceDef runs the name, root URL and domain checks, recording each failure as an
 * authoring error against the definition. If any check failed it returns without adding anything;
 * otherwise it adds the info, links it to its source definition and copies the settings across.
 * The REST operation loader later finds this info by name in DataInfos and records that it
 * consumes it.
 */
using System;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Runtime description of a REST service endpoint, built only when its name, root URL and
	/// domain checks pass.
	/// </summary>
	internal class RestServiceInfo : DataInfo, IRestServiceInfo
	{
		protected override void Initialize ()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		public string RootUrl { get; set; }
		public RestServiceAuthenticationType RestServiceAuthenticationType { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string Domain { get; set; }
		public string X509CertificatePath { get; set; }
		public string X509CertificatePassword { get; set; }
		public bool AllowUntrustedCertificates { get; set; }

		protected override string GetIconName()
		{
			return "WebService";
		}

		public override bool RequiresVersionDatesToResolve
		{
			get { return false; }
		}

		public class RestServiceDefLoader
		{
			public static void LoadRestServiceDef(InfoLoadEngine engine, IxbeLix.Repository.EndPoints.RestServiceDef restServiceDef)
			{
				// Every check runs before the flag is read, so one load can report name, URL and
				// domain errors together.
				bool hasAuthoringError = false;
				if (!engine.AuthoringErrorCheckers.Ensure_IsValidElementName(restServiceDef.Name, false, restServiceDef, "RestService", null))
					hasAuthoringError = true;

				RestServiceInfo restService;
				// A blank root URL records only the blank-property error; the URI parse is
				// skipped, so no second invalid-URI error follows.
				if (!engine.AuthoringErrorCheckers.Ensure_NonIsNullOrEmptyProperty(restServiceDef, "RootUrl", restServiceDef.RootUrl))
				{
					hasAuthoringError = true;
				}
				else
				{
					// Only an absolute URI is accepted; a relative path such as "/api" fails.
					if (!Uri.TryCreate(restServiceDef.RootUrl, UriKind.Absolute, out var result))
					{
						engine.RecordAuthoringError(restServiceDef, "RootUrl", AuthoringErrorMessages.Factory.InvalidUri());
						hasAuthoringError = true;
					}
				}
				// Kerberos and NTLM both require a Domain; other authentication types do not check
				// it.
				if (restServiceDef.AuthenticationType == RestServiceAuthenticationType.Kerberos
					|| restServiceDef.AuthenticationType == RestServiceAuthenticationType.NTLM)
				{
					if (string.IsNullOrEmpty(restServiceDef.Domain))
					{
						engine.RecordAuthoringError(restServiceDef, "Domain", AuthoringErrorMessages.Factory.DomainIsRequiredForNtlmOrKerberosAuthentication());
						hasAuthoringError = true;
					}
				}
				if (hasAuthoringError)
					return;

				// A definition that failed any check leaves nothing here, so an operation naming
				// it gets an unresolved-service error instead.
				restService = engine.RuleAppInfo.DataInfos.AddNew<RestServiceInfo>();
				engine.CreateSourceDefInfo(restServiceDef, restService);

				restService.Name = restServiceDef.Name;
				restService.RestServiceAuthenticationType = restServiceDef.AuthenticationType;
				restService.RootUrl = restServiceDef.RootUrl;
				// Credentials are copied for every authentication type, and none of them is
				// checked here except the Domain.
				restService.Username = restServiceDef.Username;
				restService.Password = restServiceDef.Password;
				restService.Domain = restServiceDef.Domain;
				restService.AllowUntrustedCertificates = restServiceDef.AllowUntrustedCertificates;
				// The certificate password is kept only when a certificate path is given;
				// otherwise both stay null.
				if (!String.IsNullOrWhiteSpace(restServiceDef.X509Certificate))
				{
					restService.X509CertificatePath = restServiceDef.X509Certificate;
					restService.X509CertificatePassword = restServiceDef.X509CertificatePassword;
				}
			}
		}
	}
}
