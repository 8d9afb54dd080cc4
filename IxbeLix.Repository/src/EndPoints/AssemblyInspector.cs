/*
 * Loads a named assembly and reflects over its public types to build AssemblyDef class
 * descriptions for import. LoadAssembly must run first: it finds or loads the assembly, records
 * its simple name, and reads the assembly-level serializer and rule-write-all attributes.
 * GetClassInfos then finds that assembly by name among those already loaded in the current domain
 * and builds a ClassInfoCollection. While it runs it pushes this instance's defaults into static
 * AssemblyDef.ClassInfo settings and restores them afterwards, so concurrent inspections share
 * that static state. An AssemblyResolve handler, hooked in the constructor and unhooked by
 * Dispose, loads missing dependencies from AltDir.
 */
namespace IxbeLix.Repository.EndPoints {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Resources;
	using System.Runtime.CompilerServices;
	using System.Runtime.Serialization;
	using System.ServiceModel;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Xml.Serialization;
	using IxbeLix.Common.Exceptions;
	using IxbeLix.Common.Utilities;
	using IxbeLix.Repository.Import.Control;
	using IxbeLix.Repository.ViewsAndControllers.WebService;

	/// <summary>
	/// Derives from MarshalByRefObject so it can be called by reference from another application
	/// domain; call Dispose to detach the resolve handler, since the domain event otherwise keeps
	/// this instance reachable.
	/// </summary>
	[Obfuscation]
	internal sealed class AssemblyInspector : MarshalByRefObject, IDisposable {

		////////////////////////////////////////////////////////////////////////////////
		// constants
		////////////////////////////////////////////////////////////////////////////////

		private static readonly Regex AssemblyNamePattern = new Regex(@"[^\,]*");

		////////////////////////////////////////////////////////////////////////////////
		// fields
		////////////////////////////////////////////////////////////////////////////////

		private string _assemblyName;
		/// <summary>
		/// Set by LoadAssembly, starting from AssemblyDef.SerializerFullNameDefault and replaced
		/// only when the assembly carries IxbeLixImportSerializerAttribute.
		/// </summary>
		private string _serializerFullName;
		private bool _disposed;
		/// <summary>
		/// Defaults to true on each LoadAssembly call; copied into
		/// AssemblyDef.ClassInfo.RuleWriteAllDefault only while GetClassInfos runs.
		/// </summary>
		private bool _ruleWriteAll;
		private bool _serializerFromAttribute;
		private bool _ruleWriteAllFromAttribute;
		private bool _includeFieldsDefault = true;
		private bool _includePropertiesDefault = true;

		////////////////////////////////////////////////////////////////////////////////
		// ctor
		////////////////////////////////////////////////////////////////////////////////

        public AssemblyInspector() {
            // The handler is attached to the whole current domain, so it answers every failed
            // resolve there until Dispose removes it.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

		////////////////////////////////////////////////////////////////////////////////
		// public
		// properties
		////////////////////////////////////////////////////////////////////////////////

		#region public properties

		public bool IncludeFieldsDefault {
			// Only stored; it reaches AssemblyDef.ClassInfo during the next GetClassInfos call.
			set {
				_includeFieldsDefault = value;
			}
		}

		public bool IncludePropertiesDefault {
			set {
				_includePropertiesDefault = value;
			}
		}

		public bool XmlIgnoreAvailableDefault {
			set {
				// Unlike the two setters above, this writes the shared static immediately and
				// GetClassInfos does not reset it.
				AssemblyDef.InfoBase.XmlIgnoreAvailableDefault = value;
			}
		}


		/// <summary>
		/// Directory searched by CurrentDomain_AssemblyResolve; while null, that handler resolves
		/// nothing.
		/// </summary>
		public string AltDir { get; set; }

		public string SerializerFullName {
			get {
				return _serializerFullName;
			}
		}

		public bool SerializerAttributeFound {
			get {
				return _serializerFromAttribute;
			}
		}

		public bool RuleWriteAllAttributeFound {
			get {
				return _ruleWriteAllFromAttribute;
			}
		}

		public bool RuleWriteAll {
			get {
				return _ruleWriteAll;
			}
		}
		#endregion

		////////////////////////////////////////////////////////////////////////////////
		// methods
		////////////////////////////////////////////////////////////////////////////////

		#region public methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssemblyDef.ClassInfoCollection GetClassInfos(bool isSchemaEndPoint, Predicate<Type> typeSelector) {
			// The three statics set here are read by ClassInfo construction inside
			// CollectValidClassInfo, so they must be assigned before any type is collected; the
			// finally block puts them back to true.
			try {
				AssemblyDef.ClassInfo.RuleWriteAllDefault = _ruleWriteAll;
				AssemblyDef.ClassInfo.IncludeFieldsDefault = _includeFieldsDefault;
				AssemblyDef.ClassInfo.IncludePropertiesDefault = _includePropertiesDefault;
				AssemblyDef.ClassInfoCollection infos = new AssemblyDef.ClassInfoCollection();
				// Matched case-insensitively by simple name, and only among assemblies already in
				// the domain, so LoadAssembly has to have loaded it first; if nothing matches, the
				// result is empty.
				Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name.Equals(_assemblyName, StringComparison.OrdinalIgnoreCase));
				if(assembly != null) {
					// An embedded WSDL endpoints resource switches on the stricter filter below,
					// which keeps only classes marked as data, SOAP or XML types.
					bool hasWsdlResources = assembly.GetManifestResourceNames().Contains(WsdlProxyLoader.WsdlEndpointsResourceFileName);
					StringBuilder messageStrBuilder = new StringBuilder();
					Func<Type, bool> selector;
					if (typeSelector != null)
						selector = (Type type) => typeSelector(type);
					else
						selector = (Type type) => true;
					// With no selector every type is considered; the public, interface and class
					// checks below still apply.
					var allTypes = assembly.GetTypes().Where(selector);
					Type serviceContractInterface = null;
					List<Type> messageContractTypes = new List<Type>();
					foreach (Type type in allTypes) {
						messageStrBuilder.Clear();
						// constraints
						if(!type.IsPublic)
							continue;
						// process interface
						if(type.IsInterface) {
							// When several public interfaces carry ServiceContractAttribute, the
							// last one enumerated is the one used later.
							if (!type.IsDefined(typeof(ServiceContractAttribute), false))
								continue;
							serviceContractInterface = type;
							continue;
						}
						// must be a non-generic class
						if (!type.IsClass || type.IsGenericTypeDefinition)
							continue;
						// if dataset endpoint only look for classes with specific decoration
						if(hasWsdlResources && !(type.IsDefined(typeof(DataContractAttribute), false) ||
								   type.IsDefined(typeof(SoapTypeAttribute), false) ||
								   type.IsDefined(typeof(XmlTypeAttribute), false))) {
							// Message contracts are held back and processed after the loop, once
							// the service contract interface is known.
							if (type.IsDefined(typeof(MessageContractAttribute), false))
								messageContractTypes.Add(type);
							continue;
						}
						CollectValidClassInfo(type, infos, isSchemaEndPoint);
					}
					// check message contract for results that aren't on the service contract
					if(serviceContractInterface != null) {
						// Method names of the service contract, used to drop message contracts
						// that only wrap one of its operations.
						HashSet<string> serviceContractMethodNames = new HashSet<string>(serviceContractInterface.GetMethods().Select(method => method.Name));
						foreach (Type messageContractType in messageContractTypes) {
							// Finds "Request" anywhere in the name, falling back to "Response".
							// Example: GetOrderRequest gives index 8 and prefix GetOrder, so if
							// the contract has a GetOrder method the type is skipped. An index of
							// 0 never causes a skip.
							int index = messageContractType.Name.LastIndexOf("Request", messageContractType.Name.Length - 1, StringComparison.Ordinal);
							if(index < 0)
								index = messageContractType.Name.LastIndexOf("Response", messageContractType.Name.Length - 1, StringComparison.Ordinal);
							if(index > 0 && serviceContractMethodNames.Contains(messageContractType.Name.Substring(0, index))) 
								continue;
							CollectValidClassInfo(messageContractType, infos, isSchemaEndPoint);
						}
					}
				}
				// For non-schema endpoints only classes from the inspected assembly that expose
				// static methods are returned; classes pulled in from other assemblies during
				// collection are dropped.
				if(!isSchemaEndPoint) {
					AssemblyDef.ClassInfoCollection classInfosWithStaticMethods = new AssemblyDef.ClassInfoCollection();
					foreach(AssemblyDef.ClassInfo classInfo in infos.Cast<AssemblyDef.ClassInfo>().Where(classInfo => classInfo.AssemblyName.Equals(_assemblyName, StringComparison.OrdinalIgnoreCase) && classInfo.HasStaticMethods()))
						classInfosWithStaticMethods.Add(classInfo);
					return classInfosWithStaticMethods;
				}
				return infos;
			}
			catch (ReflectionTypeLoadException metadataLoadException) {
				// if we couldn't load types only a few things might be returned in the loader exception, this may lead to more exceptions
				string message = metadataLoadException.Message + " (" + metadataLoadException.GetType().Name + ")";
				// Only the first loader exception is added to the message.
				if (metadataLoadException.LoaderExceptions.Length > 0) {
					var loaderException = metadataLoadException.LoaderExceptions[0];
					message = message + ": " + loaderException.Message + " (" + loaderException.GetType().Name + ")";
				}
				throw new RuleException("Could not load assembly '" + _assemblyName + "': " + message, metadataLoadException);
				
			}
			catch (Exception ex) {
				throw new RuleException("Could not load assembly '" + _assemblyName + "': " + Utility.GetInnerOrThisExMsg(ex), ex);
			}
			finally {
				// Restores the static defaults even after a failure, so the next inspection does
				// not inherit this instance's settings.
				AssemblyDef.ClassInfo.RuleWriteAllDefault = true;
				AssemblyDef.ClassInfo.IncludeFieldsDefault = true;
				AssemblyDef.ClassInfo.IncludePropertiesDefault = true;
			}
		}

        private void CollectValidClassInfo(Type type, AssemblyDef.ClassInfoCollection classInfos, bool isSchemaEndPoint) {
            // Duplicates are skipped, so a type reached both in the main loop and as a message
            // contract is added once.
            if (classInfos.ContainsFullName(type.FullName, false))
                return;

            try {
                // ClassInfo reads this static during construction; it is reset to false in the
                // finally block.
                AssemblyDef.ClassInfo.IsSchemaEndPoint = isSchemaEndPoint;

                if (isSchemaEndPoint) {
                    // The name is registered before the ClassInfo constructor runs; that
                    // constructor is handed the same collection.
                    classInfos.PreAddContainsName(type.FullName);
                    AssemblyDef.ClassInfo info = new AssemblyDef.ClassInfo(_assemblyName, type, classInfos);
                    classInfos.Add(info);
                }
                else {
                    // For non-schema endpoints, a class with no public static methods is left out
                    // entirely.
                    MethodInfo[] methods = type.GetMethods(BindingFlags.Static | BindingFlags.Public);
                    if (methods.Any()) {
                        classInfos.PreAddContainsName(type.FullName);
                        AssemblyDef.ClassInfo info = new AssemblyDef.ClassInfo(_assemblyName, type, classInfos);
                        classInfos.Add(info);
                    }
                }
            }
            finally {
                AssemblyDef.ClassInfo.IsSchemaEndPoint = false;
            }
        }
        /// <summary>
        /// Search order: an assembly already in the domain with exactly this simple name
        /// (case-sensitive, the last match wins), then assemblyName.dll under assemblyHintPath,
        /// then assemblyName.exe in the application base directory. Returns false when none is
        /// found; in that case _assemblyName keeps its value from any earlier call.
        /// </summary>
        public bool LoadAssembly(string assemblyName, string assemblyHintPath, out string fullAssemblyLoadedPath) {
			Assembly assembly = null;
			// Example: name Rules with hint path lib gives lib\Rules.dll.
			string assemblyPath = Path.Combine(assemblyHintPath, assemblyName + ".dll");
			// Attribute-derived state is reset on every call so nothing from a previously loaded
			// assembly carries over.
			_serializerFullName = AssemblyDef.SerializerFullNameDefault;
			_serializerFromAttribute = false;
			_ruleWriteAll = true;
			_ruleWriteAllFromAttribute = false;

			try {
				//see if the requested assembly is already loaded

				foreach(Assembly loadedAssembly in AppDomain.CurrentDomain.GetAssemblies()) {
					// An assembly already loaded is reused rather than loaded again from disk,
					// even when another file exists at the hint path.
					if(loadedAssembly.GetName().Name == assemblyName) {
						//already done ... refuse to load a different version
						assembly = loadedAssembly;
						_assemblyName = assembly.GetName().Name;
					}
				}

				//try to load it from the saved path hint

				if(assembly == null && File.Exists(assemblyPath)) {
					assembly = Assembly.LoadFrom(assemblyPath);

					if(assembly == null)
						throw new RuleException("Could not load from path: " + assemblyPath);

					_assemblyName = assembly.GetName().Name;
				}

				//look for it in the application home directory as assemblyName.exe

				if(assembly == null) {
					// From here assemblyPath refers to the .exe, so a later error message reports
					// that path.
					assemblyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName + ".exe");

					if(File.Exists(assemblyPath)) {
						assembly = Assembly.LoadFrom(assemblyPath);

						if(assembly == null)
							throw new RuleException("Could not load from path: " + assemblyPath);

						_assemblyName = assembly.GetName().Name;
					}
				}

				//inspect the assembly looking for interesting serializer attributes
				fullAssemblyLoadedPath = null;

				// Only attributes of the two known types are read; if an attribute appears more
				// than once, the last one read wins.
				if(assembly != null) {
					fullAssemblyLoadedPath = assembly.Location;

					// Called before the attributes are read.
					ImportUtility.EnsureSingleCopyOfImportAttributes(assembly);
					object[] attributes = ImportUtility.GetLocalCustomAttributes(assembly);

					for(int x = 0; x < attributes.Length; x++) {
						Type attrType = attributes[x].GetType();

						if(attrType == typeof(IxbeLixImportSerializerAttribute)) {
							IxbeLixImportSerializerAttribute attr = (IxbeLixImportSerializerAttribute)attributes[x];

							_serializerFullName = attr.SerializerName;
							_serializerFromAttribute = true;
						}
						else if(attrType == typeof(IxbeLixImportRuleWriteAllAttribute)) {
							IxbeLixImportRuleWriteAllAttribute attr = (IxbeLixImportRuleWriteAllAttribute)attributes[x];

							_ruleWriteAll = attr.RuleWriteAll;
							_ruleWriteAllFromAttribute = true;
						}
					}
				}
				return assembly != null;
			}
			catch (ReflectionTypeLoadException ex) {
				// Missing dependency files are reported by name, each at most once; the original
				// exception is not attached in this branch.
				if (ex.LoaderExceptions.Any(exception => exception is FileNotFoundException)) {
					List<string> fileNames = new List<string>();
					// The Where is evaluated lazily during the loop, so each Contains check sees
					// names added in earlier passes, which removes duplicates.
					foreach (var fileNotFoundException in ex.LoaderExceptions.OfType<FileNotFoundException>().Where(exception => !fileNames.Contains(exception.FileName))) {
						fileNames.Add(fileNotFoundException.FileName);
					}
					throw new RuleException("Could not load file or assembly '" + assemblyName + "' or one of its dependencies.  Dependencies not found: " + string.Join(",", fileNames) + ".");
				}
				else
					throw new RuleException("Error loading assembly '" + assemblyPath + "': " + ex.Message, ex);
			}
		}

		public string AssemblyName {
			get {
				return _assemblyName;
			}
		}

		#endregion

        /// <summary>
        /// Resolves a dependency from AltDir, trying AltDir\name.dll, then AltDir\bin\name.dll,
        /// then AltDir\name.exe only if neither .dll loaded. The bin lookup does not check for an
        /// earlier result, so when both .dll files exist the bin copy is returned. Load errors are
        /// swallowed, and null lets normal resolution fail.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
            if (AltDir == null)
                return null;

            // Keeps the text before the first comma of the display name, e.g. Foo.Bar,
            // Culture=neutral gives Foo.Bar.
            string simpleAssemblyName = AssemblyNamePattern.Match(args.Name).ToString();
            Assembly assembly = null;

            try {
                string filename = Path.Combine(AltDir, simpleAssemblyName + ".dll");
                if (File.Exists(filename))
                    assembly = Assembly.LoadFrom(filename);
            }
            catch { }

            try {
                string filename = Path.Combine(AltDir, Path.Combine("bin", simpleAssemblyName + ".dll"));
                if (File.Exists(filename))
                    assembly = Assembly.LoadFrom(filename);
            }
            catch { }

            if (assembly == null) {
                try {
                    string filename = Path.Combine(AltDir, simpleAssemblyName + ".exe");
                    if (File.Exists(filename))
                        assembly = Assembly.LoadFrom(filename);
                }
                catch { }
            }
            return assembly;
        }

		/// <summary>
		/// Repeated calls do nothing; the flag stops the handler from being removed twice.
		/// </summary>
		public void Dispose() {
			if (!_disposed) {
                _disposed = true;
				AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            }
		}
	}
}
