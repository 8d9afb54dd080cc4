namespace IxbeLix.Runtime
{

	/// <summary>
	/// Enumerates the available types of resources that can be overridden by name in config-internal specific to this rule application.
	/// </summary>
	public enum OverrideType
	{
		/// <summary>
		/// Overrides a <see cref="DatabaseConnectionDef" />.
		/// </summary>
		DatabaseConnection,

		/// <summary>
		/// Overrides a <see cref="MailServerConnectionDef" />.
		/// </summary>
		MailServerConnection,

		/// <summary>
		/// Overrides a <see cref="WebServiceAccessPointDef.Address" />.
		/// </summary>
		WebServiceAddress,

		/// <summary>
		/// Overrides a <see cref="WebServiceAccessPointDef.BindingType" />.
		/// </summary>
		WebServiceBinding,

		/// <summary>
		/// Overrides a <see cref="WebServiceAccessPointDef.CertificatePath" />.
		/// </summary>
		WebServiceCertificate,

		/// <summary>
		/// Overrides a <see cref="WebServiceParameterSetResourceDef.WsdlUri" />.
		/// </summary>
		WebServiceWsdlUri,

		/// <summary>
		/// Overrides a <see cref="XmlDocumentDef.Uri" />.
		/// </summary>
		XmlDocumentPath,

		/// <summary>
		/// Overrides a <see cref="XmlDocumentDef.SchemaPath" />.
		/// </summary>
		XmlSchema,

		/// <summary>
		/// Overrides a <see cref="XmlDocumentDef.SchemaValidationEnabled" />.
		/// </summary>
		XmlSchemaValidation,

		/// <summary>
		/// Overrides a <see cref="InlineTableDef" />.
		/// </summary>
		InlineTable,

		/// <summary>
		/// Overrides an <see cref="InlineXmlDocumentDef" />.
		/// </summary>
		InlineXmlDocument,

		/// <summary>
		/// Overrides an <see cref="InlineValueListDef" />.
		/// </summary>
		InlineValueList,

		/// <summary>
		/// Overrides a <see cref="QueryDef.Sql" /> in a <see cref="SqlQueryDef" />.
		/// </summary>
		SqlQuery,

		/// <summary>
		/// Overrides a <see cref="QueryDef.XPathOrJsonPath" /> in an <see cref="XPathQueryDef" />.
		/// </summary>
		XPathQuery,

		/// <summary>
		/// Overrides a <see cref="RestServiceAccessPointDef.RootUrl" />
		/// </summary>
		RestServiceRootUrl,

		/// <summary>
		/// Overrides a <see cref="RestServiceAccessPointDef.AuthenticationTypeSpecified" />
		/// </summary>
		RestServiceAuthenticationType,

		/// <summary>
		/// Overrides a <see cref="RestServiceAccessPointDef.X509CertificatePath" />
		/// </summary>
		RestServiceX509CertificatePath,

		/// <summary>
		/// Overrides a <see cref="RestServiceAccessPointDef.AllowUntrustedCertificates" />
		/// </summary>
		RestServiceAllowUntrustedCertificates,

		/// <summary>
		/// Overrides the value in <see cref="WebServiceParameterSetResourceDef.MaxReceivedMessageSize" />
		/// </summary>
		WebServiceMaxReceivedMessageSize,

		/// <summary>
		/// Overrides the value in <see cref="RestOperationDef.UriTemplate"></see>
		/// </summary>
		RestOperationUriTemplate,

		/// <summary>
		/// Overrides <see cref="RestOperationDef.RequestBody"></see>
		/// </summary>
		RestOperationBody,

		/// <summary>
		/// Overrides <see cref="RestOperationDef.RequestHeaders"></see>
		/// </summary>
		RestOperationHeaders
	}
}
