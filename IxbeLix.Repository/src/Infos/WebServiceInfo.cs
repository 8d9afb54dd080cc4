/*
 * Represents a WSDL-described web service as a data info, with child collections of operations and
 * embedded schema documents. The nested loader rejects negative retry or timeout values before
 * anything is added. It then adds the info to the rule application's data infos, copies the
 * endpoint settings, and fills both collections from the definition. Interface callers see the
 * collections only through cached read-only views.
 */
using System;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Infos
{
	internal class WebServiceInfo : DataInfo, IWebServiceInfo
	{
		private WebServiceInfoOperationsCollection _operations;
		private WebServiceInfoEmbeddedSchemaInfosCollection _embeddedSchemaInfos;

		protected override void Initialize ()
		{
			base.Initialize();
			// Both collections take this info as their parent, so their change handlers can set
			// the matching _HasMembers flag on it.
			this._operations = new WebServiceInfoOperationsCollection(this);
			this._embeddedSchemaInfos = new WebServiceInfoEmbeddedSchemaInfosCollection(this);			
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		IWebServiceInfoOperationsCollection IWebServiceInfo.Operations
		{
			get { return this.Operations.ReadOnly; }
		}

		IWebServiceInfoEmbeddedSchemaInfosCollection IWebServiceInfo.EmbeddedSchemaInfos
		{
			get { return this.EmbeddedSchemaInfos.ReadOnly; }
		}

		public string PortName { get; set; }
		public int RetryCount { get; set; }
		public string ServiceName { get; set; }
		public string X509CertificatePath { get; set; }
		public int TimeoutInMs { get; set; }
		public string WsdlUri { get; set; }
		public string ServiceUriOverride { get; set; }

		public WebServiceInfoOperationsCollection Operations
		{
			get { return this._operations; }
		}

		public bool Operations_HasMembers { get; set; }

		public bool UseEmbeddedWsdl { get; set; }

		public WebServiceInfoEmbeddedSchemaInfosCollection EmbeddedSchemaInfos
		{
			get { return this._embeddedSchemaInfos; }
		}

		public bool EmbeddedSchemaInfos_HasMembers { get; set; }

		protected override string GetIconName()
		{
			return "WebService";
		}

		public override bool RequiresVersionDatesToResolve
		{
			get { return false; }
		}

		public class WebServiceDefLoader
		{
			public static void LoadWebServiceDef(InfoLoadEngine engine, WebServiceDef webServiceDef)
			{
				// Unlike the REST loader, each check here returns at once, so only the first of
				// these errors is reported. Zero is accepted for both retry and timeout.
				if (webServiceDef.Retry < 0)
				{
					engine.RecordAuthoringError(webServiceDef, "Retry",
						AuthoringErrorMessages.Factory.UriRetryMustBeGreaterThanOrEqualToZero(webServiceDef.Retry.ToString()));
					return;
				}
				if (webServiceDef.TimeoutMs < 0)
				{
					engine.RecordAuthoringError(webServiceDef, "Timeout",
						AuthoringErrorMessages.Factory.UriTimeoutMustBeGreaterThanOrEqualToZero(webServiceDef.TimeoutMs.ToString()));
					return;
				}

				// From here on the info is already in the data infos, and the exceptions thrown
				// further down leave it there.
				var webServiceInfo = engine.RuleAppInfo.DataInfos.AddNew<WebServiceInfo>();
				engine.CreateSourceDefInfo(webServiceDef, webServiceInfo);

				webServiceInfo.Name = webServiceDef.Name;
				webServiceInfo.PortName = webServiceDef.PortName;
				webServiceInfo.RetryCount = webServiceDef.Retry;
				webServiceInfo.ServiceName = webServiceDef.ServiceName;
				// A blank or whitespace-only certificate path leaves X509CertificatePath unset,
				// while the operation certificate paths below are copied as given.
				if(!string.IsNullOrWhiteSpace(webServiceDef.X509Certificate))
				{
					webServiceInfo.X509CertificatePath = webServiceDef.X509Certificate;
				}
				webServiceInfo.TimeoutInMs = webServiceDef.TimeoutMs;
				webServiceInfo.WsdlUri = webServiceDef.WsdlUri;
				webServiceInfo.UseEmbeddedWsdl = webServiceDef.UseEmbeddedWsdl;
				webServiceInfo.ServiceUriOverride = webServiceDef.ServiceUriOverride;

				foreach (WebServiceDef.OperationDef opDef in webServiceDef.Operations)
				{
					var opInfo = webServiceInfo.Operations.AddNew();
					opInfo.Name = opDef.Name;
					opInfo.X509CertificatePath = opDef.X509Certificate;
				}

				// Asking for the embedded WSDL without supplying any is treated as a build failure
				// and throws, rather than recording an authoring error.
				if(webServiceDef.UseEmbeddedWsdl && webServiceDef.EmbeddedWsdl == null)
				{
                    throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unable to load web service endpoint '" + webServiceDef.Name + "' embedded wsdl is null and use embedded wsdl is true"));
				}

				// Embedded schemas are loaded whenever they are present, even when UseEmbeddedWsdl
				// is false.
				if (webServiceDef.EmbeddedWsdl != null)
				{
					foreach (var embeddedSchema in webServiceDef.EmbeddedWsdl)
					{
						var info = webServiceInfo.EmbeddedSchemaInfos.AddNew();
						info.Schema = embeddedSchema.Schema;
						// Translates the shared schema type to this info's own enum one to one;
						// any other value throws.
						switch (embeddedSchema.Type)
						{
							case IxbeLix.Common.Xml.Schema.Xsd.EmbeddedXmlSchema.SchemaType.Xsd:
                                info.Type = WebServiceEmbeddedSchemaInfo.SchemaType.XSD;
								break;
							case IxbeLix.Common.Xml.Schema.Xsd.EmbeddedXmlSchema.SchemaType.Wsdl:
                                info.Type = WebServiceEmbeddedSchemaInfo.SchemaType.WSDL;
								break;
							default:
                                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Invalid schema type: '" + embeddedSchema.Type.ToString() + "'"));
						}
					}
				}
			}
		}
	}
}
