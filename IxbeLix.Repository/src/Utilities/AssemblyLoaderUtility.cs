using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Utilities
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AssemblyLoaderUtility
	{
		/// <summary>
		/// Cache keyed by simple assembly name, case-insensitive, shared across all callers; every
		/// access is under a lock on the dictionary itself.
		/// </summary>
		private static readonly Dictionary<string, Assembly> AssemblyNameCache = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// 1) Try appdomain
		/// 2) Try GAC
		/// 3) Try full dll in current directory
		/// 4) Try directory defined by alternativeSearchPath - only if passed and different than EPAsmDir
		/// 5) Try EPAsmDir
		/// 6) Try WsdlProvAsmSearchDir - was added to support vbs-unittest scenario
		/// </summary>
		/// <param name="assemblyName"></param>
		/// <param name="alternativeSearchPath"></param>
		/// <returns></returns>
		public static Assembly LoadAssembly(string assemblyName, string alternativeSearchPath)
		{
			Assembly assembly;

			var location = "unknown location";

			// may be memory heavy on webservers
			lock (AssemblyNameCache)
			{
				// A cached hit skips every search step, so an assembly found once keeps winning
				// even if a later search path would yield another copy.
				if (AssemblyNameCache.TryGetValue(assemblyName, out assembly))
					return assembly;
			}

			// Check AppDomain first
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Matches on simple name only, so the first loaded assembly with that name wins
				// regardless of version or culture.
				if (a.GetName().Name.Equals(assemblyName, StringComparison.OrdinalIgnoreCase))
				{
					assembly = a;
					location = "AppDomain";
					break;
				}
			}

			//check GAC
			if (assembly == null)
			{
				try
				{
				    // A null full name means no GAC candidate, and the search falls through to the
				    // next step.
				    string latestGACAssemblyFullName = GacUtils.GetLatestGACAssemblyFullName(assemblyName);
				    if(latestGACAssemblyFullName!=null)
				    {
				        assembly = Assembly.Load(latestGACAssemblyFullName);
				        location = "the Global Assembly Cache";
				    }
				}
				
				catch (FileNotFoundException)
				{
					// swallow this, we'll try again
				}
				catch (DllNotFoundException)
				{
					// The GAC cannot be asked (no fusion.dll, as under Mono): go on to the next step.
				}
				catch (Exception e)
				{
					// Only a missing file or a GAC that cannot be asked lets the search continue; any
					// other load failure (bad image, security) stops the whole search.
					throw new RuleException("Could not load assembly '" + assemblyName + "' from bin-search-path / GAC: " + e.Message, e);
				}
			}

			//try loading from current directory
			if (assembly == null)
			{
				try
				{
					// Probes the normal load context by simple name, which covers the application
					// base and its probing paths.
					assembly = Assembly.Load(assemblyName);
					location = "executing directory";
				}
				catch (FileNotFoundException)
				{
					// swallow this, we'll try again
				}
				catch (Exception e)
				{
					throw new RuleException("Could not load assembly '" + assemblyName + "' from bin-search-path / GAC: " + e.Message, e);
				}
			}

			// try the specified path - might be a pass-through from an EP command, e.g. the WsdlProvAsmSearchDir
			if (assembly == null && !string.IsNullOrEmpty(alternativeSearchPath) && !AssemblyDef.GetDefaultEndPointAssembliesDir().Equals(alternativeSearchPath, StringComparison.OrdinalIgnoreCase))
			{
				// Skipped when the alternative path equals the endpoint-assemblies directory,
				// because the next step searches that directory anyway.
				assembly = TrySpecificAssyLoadDir(assemblyName, alternativeSearchPath);
				// Set even when nothing was found; the next step overwrites it in that case, so
				// only a real hit is logged with this label.
				location = "specified directory (" + alternativeSearchPath + ")";
			}

			//try loading from EndPointAssemblies directory
			if (assembly == null)
			{
				// Throws if the directory does not exist, since DirectoryInfo.GetFiles is called
				// on it without a check.
				assembly = TrySpecificAssyLoadDir(assemblyName, AssemblyDef.GetDefaultEndPointAssembliesDir());
				location = "EndPointAssemblies directory";
			}

			// try loading from "our" WSDL proxy dir, we don't want to allow deploying these assys into the RAE bin - see BR 4.8 RAC deploy logic
			if (assembly == null)
			{
				// Layout is <proxy temp dir>/<name>/<name>.dll, e.g. name "Svc" gives
				// ...\Svc\Svc.dll.
				string path = Path.Combine(Path.Combine(TempStore.GetTempPath(TempStore.TempFileCategory.WsdlProxy), assemblyName), assemblyName + ".dll");
				if (File.Exists(path))
				{
					try
					{
						assembly = Assembly.LoadFrom(path);
						location = "WSDL proxy";
					}
					catch (Exception e)
					{
						throw new RuleException("Could not load assembly '" + assemblyName + "' from proxy path '" + Path.GetDirectoryName(path) + "': " + e.Message, e);
					}
				}
			}

			if (assembly == null)
			{
				// A null alternative path is shown as empty in the message rather than as "null".
				throw new RuleException("Could not load assembly '" + assemblyName + "' from '" + (alternativeSearchPath ?? string.Empty) + "' / bin-search-path /GAC");
			}
			else
			{
				// Two threads may both miss the cache and load concurrently; the last writer wins,
				// which is harmless because both hold the same name.
				lock (AssemblyNameCache)
				{
					AssemblyNameCache[assemblyName] = assembly;
				}

				LogAssemblyInformation(assembly, location);
			}

			return assembly;
		}

		/// <summary>
		/// Returns the first .dll or .exe whose base name matches, in directory enumeration order;
		/// null if none does. A load failure throws rather than trying the next file.
		/// </summary>
		private static Assembly TrySpecificAssyLoadDir(string assemblyName, string dir)
		{
			foreach (FileInfo fi in new DirectoryInfo(dir).GetFiles())
			{
				if (Path.GetFileNameWithoutExtension(fi.Name).Equals(assemblyName, StringComparison.OrdinalIgnoreCase))
				{
					if (fi.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase) || fi.Extension.Equals(".exe", StringComparison.OrdinalIgnoreCase))
					{
						try
						{
							return Assembly.LoadFrom(fi.FullName);
						}
						catch (Exception e)
						{
							throw new RuleException("Could not load assembly '" + assemblyName + "' from '" + dir + "': " + e.Message, e);
						}
					}
				}
			}

			return null;
		}

		private static void LogAssemblyInformation(Assembly assembly, string location)
		{
			Global.Log.LogInformation(typeof(AssemblyLoaderUtility), string.Format("Loaded '{0}, ProcessorArchitecture={1}' from {2}.", assembly.FullName, assembly.GetName().ProcessorArchitecture, location));
		}
	}
}
