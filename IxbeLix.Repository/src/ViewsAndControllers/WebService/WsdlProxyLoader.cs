/*
 * Turns a web service's WSDL and XSD documents into a compiled proxy assembly and reads service,
 * port and operation definitions back out of it. LoadProxyAssembly takes the schema texts from
 * embedded copies, or else downloads the WSDL and every document it imports or includes. It hashes
 * them together with the repository file version, then reuses a loaded assembly or a cached DLL of
 * the same name before compiling a new one. Compilation runs WCF's WsdlImporter and
 * ServiceContractGenerator into one CodeDom unit and embeds each imported endpoint as a resource
 * keyed by port name. BuildWebServiceContracts then walks the WSDL ports, reads those resources
 * and reflects over the generated contract types to fill operation mappings, collecting failures
 * in a per-instance error list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Design;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Web.Services.Description;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Logging;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Xml.Proxy;
using IxbeLix.Common.Xml.Schema.Wsdl;
using IxbeLix.Common.Xml.Schema.Xsd;
using Microsoft.CSharp;
using IxbeLix.Repository.Configuration;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Logging;
using IxbeLix.Repository.Utilities;

namespace IxbeLix.Repository.ViewsAndControllers.WebService {
	/// <summary>
	/// Generates a C# proxy assembly from WSDL/XSD, reads the service
	/// contracts from it and collects the errors that occur.
	/// </summary>
	internal sealed class WsdlProxyLoader : MarshalByRefObject {
		public const string ProxyNamespacePrefix = "IxbeLix.Proxy.Wsdl";
		/// <summary>
		/// Base name of the resource set that GenerateNewProxyAssembly embeds and that
		/// BuildWebServiceContracts and LoadEndpoint open with ResourceManager, so writer and
		/// readers must agree on it.
		/// </summary>
		public const string WsdlEndpointsResourceName = "wsdlendpoints";
		public static readonly string WsdlEndpointsResourceFileName = WsdlEndpointsResourceName + ".resources";
		/// <summary>
		/// File version of this repository assembly. It is mixed into the schema hash and compared
		/// with the version of cached proxy DLLs, so proxies cached under another repository
		/// version are not reused.
		/// </summary>
		public static readonly string RepositoryAssemblyFileVersion = typeof(WsdlProxyLoader).GetTypeInfo().Assembly.RetrieveAssemblyFileVersion();

		/// <summary>
		/// Only SOAP address bindings count as supported; BuildWebServiceContracts drops a port
		/// that carries any other format extension.
		/// </summary>
		private static bool IsSupportedExtensionType(ServiceDescriptionFormatExtension extension) {
			return extension is SoapAddressBinding;
		}

		/// <summary>
		/// Builds the CodeDom, writes one resource entry per imported endpoint into a temp
		/// .resources file, and compiles with that file embedded, so the assembly carries its own
		/// endpoint descriptions.
		/// </summary>
		private static Assembly GenerateNewProxyAssembly(IEnumerable<EmbeddedXmlSchema> schemas, FileSystemInfo assemblyFileInfo, string hexHashcode, string serviceName, LogEventSource logEventSource) {
			WsdlProxyCodeDom proxyCodeDom = GenerateProxyCodeDom(schemas, hexHashcode);
			logEventSource.Log(typeof(WsdlProxyLoader).FullName, new LogEventArgs(LogLevel.Info, String.Format("New proxy assembly generated: '{0}'. HashCode: '{1}', ServiceName: '{2}', WSDLUri: '{3}'.",
				assemblyFileInfo.FullName,
				hexHashcode,
				serviceName,
				// url removed from log for security reason. The possible credentials should not be logged.
				"EmbeddedWsdl")));

			// The file name is fixed, which gives the embedded resource the name that
			// ResourceManager looks up for WsdlEndpointsResourceName.
			string resourceFile = Path.Combine(TempStore.GetTempPath(TempStore.TempFileCategory.ThreadLifetimeScoped), WsdlEndpointsResourceFileName);
			try {
				// ProxyCompiler receives this callback with its compiler parameters; the resource
				// file is written there, and the Contains check keeps it from being registered
				// twice if the callback runs again.
				Action<CompilerParameters> addParameters = parameters => {
					using (ResourceWriter writer = new ResourceWriter(resourceFile)) {
						foreach (ServiceEndpoint endpoint in proxyCodeDom.ServiceEndpoints) {
							WsdlEndpoint wsdlEndpoint = new WsdlEndpoint(endpoint);
							// Entries are keyed by endpoint name, and BuildWebServiceContracts and
							// LoadEndpoint look them up by WSDL port name.
							writer.AddResource(wsdlEndpoint.Name, WsdlEndpoint.Serialize(wsdlEndpoint));
						}
					}
					if (!parameters.EmbeddedResources.Contains(resourceFile)) {
						parameters.EmbeddedResources.Add(resourceFile);
					}
				};
				return ProxyCompiler.CompileAssembly(new ProxyCode(proxyCodeDom.CompileUnit, proxyCodeDom.Provider, proxyCodeDom.Options, assemblyFileInfo.FullName, addParameters));
			}
			finally {
				// Runs whether compilation succeeds or throws, so the temp resource file does not
				// outlive the call.
				new FileInfo(resourceFile).TryDeleteFileSystemInfo();
			}
		}

		/// <summary>
		/// Acts only on schemas with no target namespace or with the serialization Arrays
		/// namespace. There, it removes the whole annotation of each complex type whose first
		/// appinfo contains an IsDictionary element, so that marker no longer reaches the importer.
		/// </summary>
		private static void ConvertDictionaryXsdToKeyValueArray(XmlSchema xsd) {
			if (xsd == null || (xsd.TargetNamespace != null && !xsd.TargetNamespace.Equals("http://schemas.microsoft.com/2003/10/Serialization/Arrays", StringComparison.Ordinal))) {
				return;
			}
			foreach (XmlSchemaComplexType type in xsd.Items.OfType<XmlSchemaComplexType>().Where(type => type.Annotation != null)) {
				// Only the first appinfo of each annotation is inspected; a marker in a later
				// appinfo leaves the type untouched.
				XmlSchemaAppInfo appInfo = type.Annotation.Items.OfType<XmlSchemaAppInfo>().FirstOrDefault();
				if (appInfo != null && appInfo.Markup.Any(xmlNode => xmlNode.Name.Equals("IsDictionary", StringComparison.Ordinal))) {
					type.Annotation = null;
				}
			}
		}

		/// <summary>
		/// Turns each schema text into a MetadataSection for the WsdlImporter, keeping the input
		/// order; entries of any type other than Xsd or Wsdl are skipped.
		/// </summary>
		private static IEnumerable<MetadataSection> CreateMetadataSections(IEnumerable<EmbeddedXmlSchema> embeddedSchemas) {
			List<MetadataSection> metadataSections = new List<MetadataSection>();
			foreach (EmbeddedXmlSchema embeddedSchema in embeddedSchemas) {
				switch (embeddedSchema.Type) {
					case EmbeddedXmlSchema.SchemaType.Xsd: {
						using(StringReader strReader = new StringReader(embeddedSchema.Schema)) {
							try {
								XmlSchema xsd = XmlSchema.Read(strReader, null);
								ConvertDictionaryXsdToKeyValueArray(xsd);
								metadataSections.Add(MetadataSection.CreateFromSchema(xsd));
							}
							catch (Exception ex) {
								Uri baseUriForEmbeddedXmlSchema = new Uri(embeddedSchema.OriginalSchemaLocation);
								throw new InvalidOperationException(string.Format("XML schema validation error during web service proxy generation for {0}Uri: '{1}'{0}Query: {2}.{0}Message: {3}",
									Environment.NewLine,
									string.Format("{0}:{1}{2}", baseUriForEmbeddedXmlSchema.Scheme, baseUriForEmbeddedXmlSchema.Host, baseUriForEmbeddedXmlSchema.LocalPath),
									baseUriForEmbeddedXmlSchema.Query,
									ex.Message));
							}
						}
						break;
					}
					case EmbeddedXmlSchema.SchemaType.Wsdl: {
						using(StringReader strReader = new StringReader(embeddedSchema.Schema)) {
							// Unlike the XSD branch, a WSDL parse failure is not wrapped and
							// propagates as thrown. Each inline schema in wsdl:types gets the same
							// dictionary handling before the section is built.
							System.Web.Services.Description.ServiceDescription serviceDescription = System.Web.Services.Description.ServiceDescription.Read(strReader);
							foreach (object item in serviceDescription.Types.Schemas) {
								XmlSchema xsd = item as XmlSchema;
								if (xsd != null) {
									ConvertDictionaryXsdToKeyValueArray(xsd);
								}
							}
							metadataSections.Add(MetadataSection.CreateFromServiceDescription(serviceDescription));
						}
						break;
					}
				}
			}
			return metadataSections;
		}

		/// <summary>
		/// The steps run in this order: build metadata sections, configure both importers, register
		/// referenced types and known contracts, import endpoints, generate the contract code, and
		/// finally prefix every namespace. The compile unit is shared by the data contract
		/// importer, the XmlSerializer importer and the contract generator.
		/// </summary>
		private static WsdlProxyCodeDom GenerateProxyCodeDom(IEnumerable<EmbeddedXmlSchema> schemas, string hexHashcode) {
			IEnumerable<MetadataSection> metadataSections = CreateMetadataSections(schemas);

			// Example: hash "0A1B2C3D" gives namespace "IxbeLix.Proxy.Wsdl._0A1B2C3D". Every
			// generated namespace is nested below it, so proxies built from different schemas
			// cannot clash.
			string proxyNamespace = String.Format("{0}._{1}", ProxyNamespacePrefix, hexHashcode);
			// 3000 is only the initial capacity; the list grows as needed.
			List<Type> knownTypes = new List<Type>(3000);
			CSharpCodeProvider csharpCodeProvider = new CSharpCodeProvider();
			CodeCompileUnit compileUnit = new CodeCompileUnit();

			// These options are not used during import; they travel in WsdlProxyCodeDom and are
			// applied when ProxyCompiler emits the source.
			CodeGeneratorOptions options = new CodeGeneratorOptions {
				BracingStyle = "C",
				BlankLinesBetweenMembers = true,
				ElseOnClosing = false, // avoid xmlSerializer compiler warning CS1061: ... VB.NET-specific construct ...
				VerbatimOrder = true
			};

			//Built-in types are not included into the generated proxy implicitly. So it is necessary to add all built-in types and their referenced types as referenced types to the importer, 
			//since the imports from the WSDL that refer to those types will be properly linked to the existing built-in types.
			Func<Type, bool> typeIsPublicOrNestedPublic = type => type.IsPublic || type.IsNestedPublic;

			XsdDataContractImporter dataContractImporter = new XsdDataContractImporter(compileUnit) {
				Options = new ImportOptions {
					CodeProvider = csharpCodeProvider,
					GenerateSerializable = true,
					GenerateInternal = false, // generate all classes and data members as public
					ImportXmlType = false,
					EnableDataBinding = false,
				}
			};
			knownTypes.AddRange(typeof(String).GetTypeInfo().Assembly.GetTypes().Where(typeIsPublicOrNestedPublic));
			knownTypes.AddRange(typeof(EndpointAddress).GetTypeInfo().Assembly.GetTypes().Where(typeIsPublicOrNestedPublic));
			foreach (Type knownType in knownTypes) {
				dataContractImporter.Options.ReferencedTypes.Add(knownType);
			}

			XmlSerializerImportOptions xmlSerializerImportOptions = new XmlSerializerImportOptions(compileUnit);
			xmlSerializerImportOptions.WebReferenceOptions = new WebReferenceOptions {
				CodeGenerationOptions = CodeGenerationOptions.GenerateProperties | CodeGenerationOptions.GenerateOrder
			};
			// Both typed DataSet importer extensions are registered by assembly-qualified name, so
			// the XmlSerializer importer can map DataSet schemas.
			xmlSerializerImportOptions.WebReferenceOptions.SchemaImporterExtensions.Add(typeof(TypedDataSetSchemaImporterExtensionFx35).GetTypeInfo().AssemblyQualifiedName);
			xmlSerializerImportOptions.WebReferenceOptions.SchemaImporterExtensions.Add(typeof(System.Data.DataSetSchemaImporterExtension).GetTypeInfo().AssemblyQualifiedName);

			xmlSerializerImportOptions.CodeProvider = csharpCodeProvider;

			WsdlImporter importer = new WsdlImporter(new MetadataSet(metadataSections));
			// WsdlImporter looks these option objects up in its State by type, so each key must be
			// the exact type of the object stored under it.
			importer.State.Add(typeof(WrappedOptions), new WrappedOptions { WrappedFlag = false });
			importer.State.Add(typeof(XsdDataContractImporter), dataContractImporter);
			importer.State.Add(typeof(XmlSerializerImportOptions), xmlSerializerImportOptions);

			// For each contract this produces a channel interface, a client class and typed
			// message classes; the null configuration argument means no client configuration is
			// written.
			ServiceContractGenerator generator = new ServiceContractGenerator(compileUnit, null) {
				Options =
					ServiceContractGenerationOptions.ChannelInterface |
					ServiceContractGenerationOptions.ClientClass |
					ServiceContractGenerationOptions.TypedMessages
			};

			// Each referenced type marked with ServiceContract is registered as a known contract,
			// so a WSDL contract with the same name and namespace is linked to that type rather
			// than generated again; the ContainsKey check skips a description already present.
			foreach (Type knownType in knownTypes.Where(type => type.IsDefined(typeof(ServiceContractAttribute), inherit: false))) {
				ContractDescription knownContract = ContractDescription.GetContract(knownType);
				XmlQualifiedName knownContractQualifiedName = new XmlQualifiedName(knownContract.Name, knownContract.Namespace);
				importer.KnownContracts.Add(knownContractQualifiedName, knownContract);
				if (!generator.ReferencedTypes.ContainsKey(knownContract)) {
					generator.ReferencedTypes.Add(knownContract, knownType);
				}
			}

			// Endpoints are imported before contracts are generated; this collection is what
			// GenerateNewProxyAssembly writes into the resources.
			ServiceEndpointCollection serviceEndPoints = importer.ImportAllEndpoints();
			foreach (ContractDescription contract in importer.ImportAllContracts()) {
				generator.GenerateServiceContractType(contract);
			}

			// append unique hashcode to namespace names
			foreach (CodeNamespace codeNamespace in compileUnit.Namespaces) {
				// Example: with hash 0A1B2C3D an unnamed namespace becomes
				// "IxbeLix.Proxy.Wsdl._0A1B2C3D", and "tempuri.org" becomes
				// "IxbeLix.Proxy.Wsdl._0A1B2C3D.tempuri.org".
				codeNamespace.Name = proxyNamespace + (String.IsNullOrEmpty(codeNamespace.Name)
					? String.Empty
					: "." + codeNamespace.Name);

			}

			return new WsdlProxyCodeDom(serviceEndPoints, csharpCodeProvider, compileUnit, options);
		}

		/// <summary>
		/// Carries the generator results to GenerateNewProxyAssembly: endpoints for the resources,
		/// and provider, unit and options for compilation. The private setters fix all four at
		/// construction.
		/// </summary>
		private sealed class WsdlProxyCodeDom {
			public WsdlProxyCodeDom(ServiceEndpointCollection serviceEndpoints, CodeDomProvider provider, CodeCompileUnit compileUnit, CodeGeneratorOptions options) {
				ServiceEndpoints = serviceEndpoints;
				Provider = provider;
				CompileUnit = compileUnit;
				Options = options;
			}

			public ServiceEndpointCollection ServiceEndpoints {
				get;
				private set;
			}

			public CodeDomProvider Provider {
				get;
				private set;
			}

			public CodeCompileUnit CompileUnit {
				get;
				private set;
			}

			public CodeGeneratorOptions Options {
				get;
				private set;
			}
		}

		/// <summary>
		/// Filled only by BuildWebServiceContracts when it returns null, and never cleared here;
		/// GetErrorMessage hands out this same list, not a copy.
		/// </summary>
		private readonly List<Exception> _errorMessage = new List<Exception>();

		public WsdlProxyLoader() {
		}

		public bool HasErrorMessages() {
			return _errorMessage.Count > 0;
		}

		public IList<Exception> GetErrorMessage() {
			return _errorMessage;
		}

		/// <summary>
		/// Uses no embedded WSDL, so the stored schemas are discarded and fetched again from
		/// WsdlUri.
		/// </summary>
		public WebServiceDef BuildWebServiceContracts(WebServiceDef webServiceDef) {
			return BuildWebServiceContracts(webServiceDef, false);
		}

		/// <summary>
		/// Loading the proxy and reading the ServiceDescription are guarded: any failure is
		/// recorded with the service name and URI and null is returned. The port walk after the try
		/// block is not guarded, so its exceptions reach the caller.
		/// </summary>
		public WebServiceDef BuildWebServiceContracts(WebServiceDef webServiceDef, bool useEmeddedWsdl) {
			Assembly proxyAssembly;
			System.Web.Services.Description.ServiceDescription sd = null;
			try {
				if (!useEmeddedWsdl) {
					webServiceDef.EmbeddedWsdl = null;
				}

				EmbeddedXmlSchema[] embeddedWsdl = webServiceDef.EmbeddedWsdl;

				// embeddedWsdl is passed by ref; after a download, LoadProxyAssembly fills it with
				// the downloaded schemas when UseEmbeddedWsdl is set, and they are then stored on
				// the definition.
				proxyAssembly = LoadProxyAssembly(webServiceDef.UseEmbeddedWsdl, ref embeddedWsdl, webServiceDef.WsdlUri, webServiceDef.X509Certificate,
					webServiceDef.ServiceName, TimeSpan.FromMilliseconds(webServiceDef.TimeoutMs), webServiceDef.Retry);

				if (webServiceDef.UseEmbeddedWsdl && embeddedWsdl != null) {
					webServiceDef.EmbeddedWsdl = embeddedWsdl;
				}

				if (useEmeddedWsdl && webServiceDef.UseEmbeddedWsdl && webServiceDef.EmbeddedWsdlSpecified) {
					foreach (EmbeddedXmlSchema embeddedSchema in webServiceDef.EmbeddedWsdl) {
						string wsdlDelimitter = new Uri(embeddedSchema.OriginalSchemaLocation).IsFile ? "." : "?";
						if (embeddedSchema.OriginalSchemaLocation.ToLower().EndsWith(String.Format("{0}wsdl", wsdlDelimitter)) ||
							embeddedSchema.OriginalSchemaLocation.ToLower().EndsWith(String.Format("{0}singlewsdl", wsdlDelimitter))) {
							sd = WebServiceDefController.GetServiceDescription(embeddedSchema);
							break;
						}
					}
					if (sd == null) {
						throw new RuleException("No WSDL document was found among the embedded schemas.");
					}
				}
				else {
					// Otherwise the description is read from the definition's WsdlUri rather than
					// from the embedded copies.
					sd = WebServiceDefController.GetServiceDescription(webServiceDef.WsdlUri);
				}
			}
			catch (Exception ex) {
				_errorMessage.Add(new RuleException(webServiceDef.Name + " (" + webServiceDef.WsdlUri + ")", ex));
				return null;
			}

			// Opens the endpoint resources that GenerateNewProxyAssembly embedded in the proxy,
			// whether it was compiled now or reused.
			ResourceManager endpointsReader = new ResourceManager(WsdlEndpointsResourceName, proxyAssembly);

			WebServiceDef.ServicesDefCollection servicesDefCollection = new WebServiceDef.ServicesDefCollection();
			foreach (System.Web.Services.Description.Service service in sd.Services) {
				WebServiceDef.ServicesDef servicesDef = new WebServiceDef.ServicesDef(service.Name);
				servicesDefCollection.Add(servicesDef);
				foreach (Port port in service.Ports) {
					WebServiceDef.PortDef portDef = new WebServiceDef.PortDef();
					// One unsupported extension excludes the whole port. Names of supported
					// extensions gathered earlier in the loop go with the discarded PortDef.
					bool containsUnsupportedExtension = false;
					foreach (ServiceDescriptionFormatExtension extension in port.Extensions.FindAll(typeof(ServiceDescriptionFormatExtension))) {
						if (!IsSupportedExtensionType(extension)) {
							containsUnsupportedExtension = true;
						}
						else {
							portDef.ExtensionTypeNames.Add(extension.GetType().Name);
						}
					}

					if (!containsUnsupportedExtension) {
						portDef.Name = port.Name;
						portDef.Binding = port.Binding.Name;
						servicesDef.Ports.Add(portDef);

						// The resource is found under the port name, matching the endpoint names
						// written at compile time.
						using (Stream endpointData = endpointsReader.GetStream(port.Name)) {
							WsdlEndpoint endpoint = WsdlEndpoint.Deserialize(endpointData);
							// Each port gets a new Operations list, filled and then assigned to
							// that port; the web service keeps the last port's list.
							webServiceDef.Operations = new WebServiceDef.OperationDefCollection(webServiceDef);
							// GetProxyOperationsByContract fills the fresh list through
							// webServiceDef.Operations, which is why the list is assigned before
							// the call and copied to the port after it.
							GetProxyOperationsByContract(proxyAssembly, port, endpoint.ContractName, webServiceDef);
							portDef.Operations = webServiceDef.Operations;
						}
					}
				}
			}

			webServiceDef.Services = servicesDefCollection;
			// The first service and its first accepted port become the defaults, so this fails if
			// the WSDL has no service or if every port of the first service was skipped.
			webServiceDef.ServiceName = servicesDefCollection[0].Name;
			webServiceDef.PortName = servicesDefCollection[0].Ports[0].Name;
			return webServiceDef;
		}

		/// <summary>
		/// The binding is looked up by local name only in the port's own ServiceDescription, so a
		/// binding defined in an imported WSDL is not found and yields the RuleException.
		/// </summary>
		private static OperationBindingCollection GetPortOperations(Port port) {
			string bindingName = port.Binding.Name;
			System.Web.Services.Description.Binding binding = port.Service.ServiceDescription.Bindings[bindingName];

			if (binding == null) {
				throw new RuleException(
					$"The binding '{bindingName}' was not found. This may be due to an unresolved wsdl:import element, which is not yet supported.{Environment.NewLine}This may also be a WCF web service configured with wsHttpBinding. We currently only support basicHttpBinding WCF endpoints.");
			}
			return binding.Operations;
		}

		/// <summary>
		/// Uses the one class or interface in the proxy whose simple name equals contractName;
		/// SingleOrDefault throws if several match. Operations are read only when the first
		/// contract attribute found is ServiceContract; otherwise the list stays empty.
		/// </summary>
		private static void GetProxyOperationsByContract(Assembly proxyAssembly, Port port, string contractName, WebServiceDef webServiceDef) {

			// The order of MessageContractAttribute and ServiceContractAttribute is not stable, it could be one or the other.

			Type contractType = proxyAssembly.GetTypes().SingleOrDefault(t => t.Name == contractName && (t.IsInterface || t.IsClass));
			if (contractType != null) {
				object contractAttribute = contractType.GetCustomAttributes(false)
					.FirstOrDefault(t => t is ServiceContractAttribute || t is MessageContractAttribute);

				if (contractAttribute == null) {
					return;
				}
				if (contractAttribute is ServiceContractAttribute) {
					GetProxyOperations(contractType, port, webServiceDef);
				}
			}
		}

		/// <summary>
		/// Reuses an existing OperationDef with the same name and otherwise adds a new one. The
		/// name list is taken once before the loop, so defs added inside the loop are not matched.
		/// </summary>
		private static void GetProxyOperations(Type contractType, Port port, WebServiceDef webServiceDef) {
			string[] operationNames = webServiceDef.Operations.Cast<WebServiceDef.OperationDef>().Select(operation => operation.Name).ToArray();

			foreach (OperationBinding operation in GetPortOperations(port).Cast<OperationBinding>()) {
				WebServiceDef.OperationDef operationDef;
				if (operationNames.Contains(operation.Name)) {
					operationDef = webServiceDef.Operations[operation.Name];
				}
				else {
					operationDef = new WebServiceDef.OperationDef(operation.Name);
					webServiceDef.Operations.Add(operationDef);
				}

				GetProxyMethods(contractType, operation.Name, operationDef);
			}
		}

		private static void GetProxyMethods(Type contractType, string operationName, WebServiceDef.OperationDef operationDef) {
			// Type.GetMethod throws AmbiguousMatchException when the contract has several methods
			// of this name and returns null when it has none; the result is passed on unchanged.
			MethodInfo methodInfo = contractType.GetMethod(operationName);
			GetAllTypeMappings(methodInfo, operationDef);
		}

		private static void GetAllTypeMappings(MethodInfo methodInfo, WebServiceDef.OperationDef operationDef) {
			operationDef.Inputs = ReflectionMappingUtility.GetInputMappings(methodInfo, operationDef);
			operationDef.Outputs = ReflectionMappingUtility.GetOutputMappings(methodInfo, operationDef);
		}

		private static Stream GetWsdlStream(Uri wsdlUri, Uri baseUri, string wsdlX509Path, TimeSpan timeout, int retry, LogEventSource logSource) {
			if (wsdlUri.IsFile) {
				return new FileStream(wsdlUri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
			}

			if (wsdlUri.Host != baseUri.Host) {
				// the host is different, passes the credentials may cause the security leak.
				wsdlX509Path = null;
			}

			return WsdlHelper.GetRemoteWsdlStream(wsdlUri, wsdlX509Path, timeout, retry, logSource, RepositoryConfigSectionHandler.Config.CertificateValidation.Ignore);
		}

		/// <summary>
		/// Matches on simple name only and returns the first assembly in the current AppDomain with
		/// that name. The name embeds the schema hash, so a match stands for the same schemas and
		/// repository version.
		/// </summary>
		private static bool AssemblyExistsInMemory(string assemblyName, out Assembly loadedAssembly) {
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
				if (asm.GetName().Name == assemblyName) {
					loadedAssembly = asm;
					return true;
				}
			}

			loadedAssembly = null;
			return false;
		}

		private static bool AssemblyExistsOnFileSystem(FileSystemInfo assemblyFile) {
			// A cached DLL is reused only if its file version equals this repository's; any other
			// version is recompiled.
			return assemblyFile.Exists && FileVersionInfo.GetVersionInfo(assemblyFile.FullName).FileVersion == RepositoryAssemblyFileVersion;
		}

		/// <summary>
		/// A string that is neither an existing file nor an absolute URI becomes a relative Uri; a
		/// parse failure becomes a RuleException.
		/// </summary>
		private static Uri GetUriFromString(string uri) {
			try {
				// stat to make sure it exists and make it a full path if it's local
				// WsdlUri work for both file or web link, so we know the uri means a local file
				return File.Exists(uri) ? new Uri(Path.GetFullPath(uri)) : new Uri(uri, UriKind.RelativeOrAbsolute);
			}
			catch (UriFormatException ex) {
				throw new RuleException(String.Format("Unable to parse URI '{0}': {1}", uri, ex));
			}
		}

		/// <summary>
		/// Recursively downloads a document and everything it imports or includes, depth-first.
		/// Each URI is resolved against its parent; already visited absolute URIs are skipped, and
		/// the full text is stored together with its type and absolute location.
		/// </summary>
		public static void DownloadWsdlSchemas(Uri wsdlUri, Uri parentUri, Uri baseUri, string wsdlX509Path, TimeSpan timeout, int retry,
			LogEventSource logSource, HashSet<string> circularUriCheck, List<EmbeddedXmlSchema> schemas, EmbeddedXmlSchema.SchemaType type) {

			Uri uri = new XmlUrlResolver().ResolveUri(parentUri, wsdlUri.OriginalString);

			if (circularUriCheck.Contains(uri.AbsoluteUri)) {
				return;
			}

			if (uri.IsFile && parentUri.IsAbsoluteUri && !parentUri.IsFile) {
				throw new RuleException(String.Format("The schema location '{0}' refers to a local file and cannot be imported from a remote document.", uri.LocalPath));
			}

			EmbeddedXmlSchema embeddedXmlSchema = new EmbeddedXmlSchema();
			using (Stream wsdlStream = GetWsdlStream(uri, baseUri, wsdlX509Path, timeout, retry, logSource))
			using (TextReader reader = new StreamReader(wsdlStream)) {
				embeddedXmlSchema.Schema = reader.ReadToEnd();
				embeddedXmlSchema.Type = type;
				embeddedXmlSchema.OriginalSchemaLocation = uri.AbsoluteUri;
			}

			// A document is added before its imports are followed, so the root WSDL comes first in
			// the list.
			schemas.Add(embeddedXmlSchema);

			List<KeyValuePair<string, EmbeddedXmlSchema.SchemaType>> importedSchemaLocations = new List<KeyValuePair<string, EmbeddedXmlSchema.SchemaType>>();
			using(StringReader strReader = new StringReader(embeddedXmlSchema.Schema)) {
				XmlReaderSettings readerSettings = new XmlReaderSettings() {
					IgnoreComments = true,
					IgnoreProcessingInstructions = true,
					IgnoreWhitespace = true
				};
				using (XmlReader reader = XmlReader.Create(strReader, readerSettings)) {
					while (reader.Read()) {
						if (reader.NodeType == XmlNodeType.Element) {
							// wsdl:import elements are followed through their location attribute
							// as WSDL. XSD import, include and redefine are followed through
							// schemaLocation as XSD, and elements without a location are ignored.
							if (reader.LocalName == "import" && reader.NamespaceURI == "http://schemas.xmlsoap.org/wsdl/") {
								if (!string.IsNullOrEmpty(reader.GetAttribute("location"))) {
									importedSchemaLocations.Add(new KeyValuePair<string, EmbeddedXmlSchema.SchemaType>(reader.GetAttribute("location"), EmbeddedXmlSchema.SchemaType.Wsdl));
								}
							}
							else if (reader.LocalName == "import" || reader.LocalName == "include" || reader.LocalName == "redefine") {
								if (reader.NamespaceURI == "http://www.w3.org/2001/XMLSchema" &&
									!string.IsNullOrEmpty(reader.GetAttribute("schemaLocation"))) {
									importedSchemaLocations.Add(new KeyValuePair<string, EmbeddedXmlSchema.SchemaType>(reader.GetAttribute("schemaLocation"), EmbeddedXmlSchema.SchemaType.Xsd));
								}
							}
						}
					}
				}
			}
			// A URI is marked as visited only after its own text is read, but before recursing, so
			// a cycle back to it stops at the check above.
			circularUriCheck.Add(uri.AbsoluteUri);
			foreach (var importedSchemaLocation in importedSchemaLocations) {
				DownloadWsdlSchemas(new Uri(importedSchemaLocation.Key, UriKind.RelativeOrAbsolute), uri, baseUri, wsdlX509Path, timeout, retry,
					logSource, circularUriCheck, schemas, importedSchemaLocation.Value);
			}
		}

		/// <param name="wsdlUri">override WebServiceInfo.WsdlUri</param>
		/// <returns>the proxy assembly</returns>
		public static Assembly LoadProxyAssembly(IWebServiceInfo webServiceInfo, String wsdlUri) {
			// These copies carry type and text but no original location, and a null wsdlUri falls
			// back to the service's own WsdlUri.
			EmbeddedXmlSchema[] embeddedWsdl = webServiceInfo.EmbeddedSchemaInfos.Select(embeddedSchemaInfo =>
				new EmbeddedXmlSchema {
					Type = (EmbeddedXmlSchema.SchemaType)embeddedSchemaInfo.Type,
					Schema = embeddedSchemaInfo.Schema
				}).ToArray();
			wsdlUri = wsdlUri ?? webServiceInfo.WsdlUri;
			return LoadProxyAssembly(webServiceInfo.UseEmbeddedWsdl, ref embeddedWsdl, wsdlUri, webServiceInfo.X509CertificatePath, webServiceInfo.ServiceName,
				TimeSpan.FromMilliseconds(webServiceInfo.TimeoutInMs), webServiceInfo.RetryCount);
		}

		/// <summary>
		/// Takes the schemas from embeddedWsdl if it is non-empty and otherwise downloads them. It
		/// then hashes them and tries, in order, a loaded assembly, a cached DLL and a fresh
		/// compile. embeddedWsdl is replaced only after a download: by the downloaded schemas when
		/// useEmbeddedWsdl is true, otherwise by null.
		/// </summary>
		private static Assembly LoadProxyAssembly(bool useEmbeddedWsdl, ref EmbeddedXmlSchema[] embeddedWsdl, string originalUri, string wsdlX509Path, string serviceName, TimeSpan timeout, int retry) {

			LogEventSource logEventSource = new LogEventSource(LogEventSink.LogEvent_Raised);

			bool embeddedWsdlAvailable = embeddedWsdl != null && embeddedWsdl.Any();

			string wsdlName = CreateWsdlName(originalUri);

			Uri wsdlUri = GetUriFromString(originalUri);

			List<EmbeddedXmlSchema> wsdlSchemas = new List<EmbeddedXmlSchema>();
			if (embeddedWsdlAvailable) {
				wsdlSchemas = new List<EmbeddedXmlSchema>(embeddedWsdl);
			}
			else {
				DownloadWsdlSchemas(wsdlUri, wsdlUri, wsdlUri, wsdlX509Path, timeout, retry, logEventSource, new HashSet<string>(), wsdlSchemas, EmbeddedXmlSchema.SchemaType.Wsdl);
				embeddedWsdl = useEmbeddedWsdl ? wsdlSchemas.ToArray() : null;
			}

			// Example: a hash value of 0x1A2B becomes "00001A2B"; any change to a schema text or
			// to the repository version gives a different name and so a new assembly.
			string hexHashcode = CreateHexHashcode(EmbeddedXmlSchema.GetWsdlHashcode(wsdlSchemas.ToArray(), RepositoryAssemblyFileVersion));

			// Example: WSDL name "Calculator" with hash "00001A2B" gives "Calculator-00001A2B".
			string assemblyName = CreateAssemblyName(wsdlName, hexHashcode);

			Assembly loadedAssembly;
			if (AssemblyExistsInMemory(assemblyName, out loadedAssembly)) {
				return loadedAssembly;
			}

			// The cache path is <temp>/<assemblyName>/<assemblyName>.dll, one folder per assembly
			// name.
			FileInfo assemblyFile = new FileInfo(Path.Combine(Path.Combine(TempStore.GetTempPath(TempStore.TempFileCategory.ThreadLifetimeScoped), assemblyName), assemblyName + ".dll"));
			if (AssemblyExistsOnFileSystem(assemblyFile)) {
				return Assembly.LoadFile(assemblyFile.FullName);
			}
			return GenerateNewProxyAssembly(wsdlSchemas, assemblyFile, hexHashcode, serviceName, logEventSource);
		}

		public static string CreateWsdlName(string wsdlUri) {
			if (wsdlUri == null) {
				return null;
			}

			string queryLessName = wsdlUri.Contains("?") ?
				wsdlUri.Substring(0, wsdlUri.IndexOf('?')) :
				wsdlUri;

			string uriName = Path.GetFileNameWithoutExtension(queryLessName);

			if (String.IsNullOrEmpty(uriName)) {
				uriName = FileUtility.EnsureFileSystemSafePath(queryLessName);
				uriName = uriName.TrimEnd('-');

				int offset = uriName.LastIndexOf('-') + 1;
				if (offset < uriName.Length) {
					uriName = uriName.Substring(offset);
				}
			}

			return uriName;
		}

		public static string CreateHexHashcode(IFormattable hashcode) {
			// X8 yields at least eight uppercase hex digits, e.g. 255 gives "000000FF"; the value
			// must support the X format.
			return hashcode.ToString("X8", CultureInfo.InvariantCulture);
		}

		public static string CreateAssemblyName(string assemblyNamePrefix, string hashCode) {
			// The prefix is cut to at most 25 characters, so a 30-character name keeps its first
			// 25 before "-" and the hash.
			return assemblyNamePrefix.Substring(0, Math.Min(assemblyNamePrefix.Length, 25)) + "-" + hashCode;
		}

		/// <summary>
		/// Reads one endpoint description from the proxy's resources by port name and throws if
		/// that port has no entry.
		/// </summary>
		public static WsdlEndpoint LoadEndpoint(Assembly proxyAssembly, string portName) {
			ResourceManager endpointsReader = new ResourceManager(WsdlEndpointsResourceName, proxyAssembly);

			using (Stream endpointData = endpointsReader.GetStream(portName)) {
				// Port has to be defined
				if (endpointData == null) {
					throw new InvalidOperationException("Cannot find the endpoint port with the specified name: " + portName);
				}

				return WsdlEndpoint.Deserialize(endpointData);
			}
		}

		/// <summary>
		/// Builds or loads the proxy and points a schema definition at the DLL's location. A new
		/// definition is flagged as a proxy schema, takes the web service's Guid as origin, and
		/// cannot change its serializer or assembly. An existing one only gets its file name
		/// updated; createdSchema tells the caller which case applied.
		/// </summary>
		public AssemblyDef GetWebServiceSchemaForImport(WebServiceDef webServiceDef, AssemblyDef existingSchemaDef, out bool createdSchema) {
			EmbeddedXmlSchema[] embeddedWsdl = webServiceDef.EmbeddedWsdl;
			FileInfo proxyDllFile = new FileInfo(LoadProxyAssembly(webServiceDef.UseEmbeddedWsdl, ref embeddedWsdl, webServiceDef.WsdlUri, webServiceDef.X509Certificate,
				webServiceDef.ServiceName, TimeSpan.FromMilliseconds(webServiceDef.TimeoutMs), webServiceDef.Retry).Location);

			if (webServiceDef.UseEmbeddedWsdl && embeddedWsdl != null) {
				webServiceDef.EmbeddedWsdl = embeddedWsdl;
			}
			if (existingSchemaDef == null) {
				var schemaDef = new AssemblyDef(ProxyCompiler.CreateClrSafeName(proxyDllFile.Name), true) {
					LastImportedFileName = proxyDllFile.FullName,
					SerializerFullName = SystemTypes.XmlSerializer.ToString(),
					IsProxySchema = true
				};
				schemaDef.SupportsSetSerializer = false;
				schemaDef.SupportsSetAssembly = false;
				schemaDef.OriginDefIDs.Add(webServiceDef.Guid);
				createdSchema = true;
				return schemaDef;
			}
			existingSchemaDef.LastImportedFileName = proxyDllFile.FullName;
			createdSchema = false;
			return existingSchemaDef;
		}

		/// <summary>
		/// Always passes true for the embedded flag. Schemas are downloaded from originalWsdlUri
		/// only if wsdlSchemas is null or empty, and the ref update stays inside this method. The
		/// proxy's file is imported into a new definition named "WebServiceSchema".
		/// </summary>
		public AssemblyDef GetWebServiceSchemaForUpgrader(WebServiceDef webServiceDef, EmbeddedXmlSchema[] wsdlSchemas, string originalWsdlUri) {
			Assembly assembly = LoadProxyAssembly(true, ref wsdlSchemas, originalWsdlUri, webServiceDef.X509Certificate,
				webServiceDef.ServiceName, TimeSpan.FromMilliseconds(webServiceDef.TimeoutMs), webServiceDef.Retry);

			var schemaDef = new AssemblyDef("WebServiceSchema", true) {
				LastImportedFileName = assembly.FullName,
				SerializerFullName = SystemTypes.XmlSerializer.ToString(),
				IsProxySchema = true
			};
			schemaDef.SupportsSetSerializer = false;
			schemaDef.SupportsSetAssembly = false;
			AssemblyDefController aController = new AssemblyDefController(schemaDef);
			aController.Import(assembly.Location);
			return schemaDef;
		}
	}
}
