/*
 * Imports web service definitions from WSDL. The work is done by a WsdlProxyLoader that is created
 * inside a separate AppDomain made for each operation. Import builds the service contracts on a
 * copy of the model, retries once with a normalized WSDL address if the first attempt fails, and
 * copies the results into the model only after a build succeeds. CreateSchemaEndPoint and
 * CreateWebServiceSchemaForUpgrade produce an AssemblyDef the same way.
 * PerformInWsdlProxyAppDomain owns the domain's lifetime: it hooks assembly resolution, wraps any
 * failure in a RuleException that lists every inner message, and unloads the domain with a
 * ten-second wait.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Services.Description;
using System.Xml;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Web;
using IxbeLix.Repository.ViewsAndControllers.WebService;
using System.ServiceModel.Description;
using System.IO;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Reflection;
using System.Security.Policy;
using IxbeLix.Common;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Xml.Schema.Xsd;
using System.Text;

namespace IxbeLix.Repository.ViewsAndControllers
{
	[Serializable]
	public class WebServiceDefController : RuleDefController
	{
		/// <summary>
		/// No view is passed, so the inherited Load and Save always throw for this controller.
		/// </summary>
		public WebServiceDefController(WebServiceDef model)
			: base(model, null)
		{
		}

		/// <summary>
		/// Accepts any URI that XmlReader.Create can open; the reader is disposed once the
		/// description has been parsed.
		/// </summary>
		public static System.Web.Services.Description.ServiceDescription GetServiceDescription(string WsdlUri)
		{
			using (XmlReader reader = XmlReader.Create(WsdlUri))
			{
				System.Web.Services.Description.ServiceDescription description = System.Web.Services.Description.ServiceDescription.Read(reader);
				return description;
			}
		}

		/// <summary>
		/// Parses the WSDL text held in the embedded schema's Schema string instead of fetching it.
		/// </summary>
		public static System.Web.Services.Description.ServiceDescription GetServiceDescription(EmbeddedXmlSchema xmlReader)
		{
			using (StringReader stringReader = new StringReader(xmlReader.Schema))
			{
				System.Web.Services.Description.ServiceDescription description = System.Web.Services.Description.ServiceDescription.Read(stringReader);
				return description;
			}
		}

		
		/// <summary>
		/// Hides the base property with a cast instead of overriding it, so code typed as
		/// RuleDefController still gets the base type.
		/// </summary>
		public WebServiceDef Model
		{
			get
			{
				return (WebServiceDef)base.Model;
			}
		}
		public WebServiceDef Import()
		{
			return Import(false);
		}

		public WebServiceDef Import(bool useEmbeddedWSDL)
		{
			// The work runs on a copy that keeps the same guids, so the retry can change the WSDL
			// address without touching Model until a build succeeds.
			WebServiceDef webServiceDef=(WebServiceDef)Model.CopyWithSameGuids();
			PerformInWsdlProxyAppDomain(appDomain=>
			{
				Type proxyType = typeof(IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader);
				IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader remoteInstance = (IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader)appDomain.CreateInstanceAndUnwrap(proxyType.GetTypeInfo().Assembly.FullName, proxyType.FullName);
				WebServiceDef result = remoteInstance.BuildWebServiceContracts(webServiceDef, useEmbeddedWSDL);
				if (remoteInstance.HasErrorMessages())
				{
					// The first error is kept so it can be rethrown if normalizing the address
					// does not help.
					Exception exceptionThrown = remoteInstance.GetErrorMessage()[0];
					string actualUri = webServiceDef.WsdlUri;
					string originalUri = actualUri;

					//http:// is preferred, but not required
					if (!actualUri.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !actualUri.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
					{
						actualUri = "http://" + actualUri;
					}
					//?wsdl is preferred, but not required
					if (!actualUri.EndsWith("?wsdl", StringComparison.OrdinalIgnoreCase))
					{
						actualUri = actualUri + "?wsdl";
					}
					// A retry happens only when normalizing changed the address; an address that
					// was already complete rethrows the first error at once.
					if (!actualUri.Equals(webServiceDef.WsdlUri, StringComparison.Ordinal))//yes Ordinal, not Invariant, not Culture
					{
						webServiceDef.WsdlUri = actualUri;

						result = remoteInstance.BuildWebServiceContracts(webServiceDef, useEmbeddedWSDL);
						// The retry counts as failed only when it returns null. The copy's address
						// is then restored before the first error is rethrown, which
						// PerformInWsdlProxyAppDomain wraps.
						if (result==null)
						{
							webServiceDef.WsdlUri = originalUri;
							throw exceptionThrown;
						}
					}
					else
						throw exceptionThrown;
				}
				// Model changes only here, after a successful build; WsdlUri may now be the
				// normalized address from the retry.
				Model.WsdlUri=result.WsdlUri;
				Model.Operations=result.Operations;
				Model.Services=result.Services;
				Model.EmbeddedWsdl=result.EmbeddedWsdl;
				Model.PortName = result.PortName;
				Model.ServiceName = result.ServiceName;
			});
			return Model;
		}

		internal AssemblyDef CreateSchemaEndPoint(out bool wasCreated)
		{
			if (this.Model == null)
				throw new RuleException("Unable to create schema - Controller has no model assigned.");

			AssemblyDef assemblyDef = null;
			RuleApplicationDef ruleAppDef = Model.GetRuleApp();
			if (ruleAppDef != null)
			{
				// Finds an existing AssemblyDef whose OriginDefIDs include this model's guid, so
				// the remote call can reuse it; the value stays null when there is no rule app or
				// no match.
				assemblyDef = ruleAppDef.EndPoints.OfType<AssemblyDef>().FirstOrDefault(def => def.OriginDefIDs.Contains(Model.Guid));
			}
			bool createdSchema = false;
			PerformInWsdlProxyAppDomain(appDomain =>
			{
				Type proxyType = typeof(IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader);
				IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader remoteInstance = (IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader)appDomain.CreateInstanceAndUnwrap(proxyType.GetTypeInfo().Assembly.FullName, proxyType.FullName);
				// The result goes into a local first because a lambda cannot assign the method's
				// out parameter.
				assemblyDef = remoteInstance.GetWebServiceSchemaForImport(Model, assemblyDef, out createdSchema);
			});
			wasCreated = createdSchema;
			return assemblyDef;
		}

		internal AssemblyDef CreateWebServiceSchemaForUpgrade(WebServiceDef webServiceDef, EmbeddedXmlSchema[] wsdlSchemas)
		{
			AssemblyDef assemblyDef = null;
			PerformInWsdlProxyAppDomain(appDomain =>
			{
				Type proxyType = typeof(IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader);
				var remoteInstance = (WsdlProxyLoader) appDomain.CreateInstanceAndUnwrap(proxyType.GetTypeInfo().Assembly.FullName, proxyType.FullName);
				// The remote call gets the supplied definition together with this controller's own
				// model WSDL address.
				assemblyDef = remoteInstance.GetWebServiceSchemaForUpgrader(webServiceDef, wsdlSchemas, Model.WsdlUri);
			});
			return assemblyDef;
		}

		private static void PerformInWsdlProxyAppDomain(Action<AppDomain> action)
		{
			AppDomainSetup appDomainSetup = new AppDomainSetup();
			appDomainSetup.ApplicationName = "ImportWebServiceAppDomain";
			appDomainSetup.ApplicationBase = AppDomainUtility.GetAppDomainBinDir();
			// Stops before any domain is created when no bin directory can be found.
			if (appDomainSetup.ApplicationBase == "")
			{
				throw new RuleException("Error generating proxy from WSDL. Unable to find Assembly in BaseDirectory.");
			}
			appDomainSetup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			appDomainSetup.ShadowCopyFiles = "false";
			LocationBasedAssemblyResolver locationBasedAssemblyResolver = new LocationBasedAssemblyResolver();
			locationBasedAssemblyResolver.AddDiscoveryPath(appDomainSetup.ApplicationBase);
			locationBasedAssemblyResolver.AddDiscoveryPath(appDomainSetup.PrivateBinPath);
			locationBasedAssemblyResolver.AddDiscoveryPath(typeof(IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader).GetTypeInfo().Assembly.Location);
			locationBasedAssemblyResolver.AddDiscoveryPath(typeof(RuleException).GetTypeInfo().Assembly.Location);

			AppDomain remoteDomain = AppDomain.CreateDomain(appDomainSetup.ApplicationName, null, appDomainSetup);
			// ShadowCopyFiles holds the string "false", which converts to false, so the shadow
			// copy path is cleared.
			if (!Convert.ToBoolean(appDomainSetup.ShadowCopyFiles))
				remoteDomain.ClearShadowCopyPath();
			// Hooked on the current domain, not the new one, so assemblies that this side needs
			// while handling remote results resolve from the discovery paths; the finally block
			// unhooks it.
			AppDomain.CurrentDomain.AssemblyResolve+=locationBasedAssemblyResolver.Resolve;
			try
			{
				action(remoteDomain);
			}
			catch (Exception exception)
			{
				// Every exception is wrapped, including RuleExceptions thrown by the action, and
				// the message starts with a line break.
				throw new RuleException(string.Format("{1}Unable to generate proxy from WSDL. {0}", DetermineFriendlyErrorMessage(exception),Environment.NewLine));
			}
			finally
			{
				AppDomain.CurrentDomain.AssemblyResolve-=locationBasedAssemblyResolver.Resolve;
				// Unloading runs on its own task so the caller waits at most 10000 ms; when that
				// wait runs out the timeout is only logged and the unload keeps going.
				Task remoteUnload = new Task(() => AppDomain.Unload(remoteDomain));
				remoteUnload.Start();
				if (!remoteUnload.Wait(10000))
				{
					Global.Log.LogDebugMessage(typeof(IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader),string.Format("{0}.Import() waited > 10 seconds for AppDomain to unload.",typeof(WsdlProxyLoader).Name));
				}
			}
		}

		/// <summary>
		/// Joins the exception's message with each inner message in turn. For an outer message "A"
		/// with inner message "B", the result is "A", a line break, an empty line, "B" and a final
		/// line break.
		/// </summary>
		private static string DetermineFriendlyErrorMessage(Exception exception)
		{
			StringBuilder message=new StringBuilder();
			message.AppendFormat("{0}{1}", exception.Message, Environment.NewLine);
			ReturnInnerExceptionMessage(exception, message);
			return message.ToString();
		}

		private static void ReturnInnerExceptionMessage(Exception exception, StringBuilder message)
		{
			if (exception.InnerException != null)
			{
				message.AppendFormat("{0}{1}{2}", Environment.NewLine, exception.InnerException.Message, Environment.NewLine);
				ReturnInnerExceptionMessage(exception.InnerException, message);
			}
		}
	}
}
