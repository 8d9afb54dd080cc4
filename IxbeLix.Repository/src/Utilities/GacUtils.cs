/*
 * Queries the Global Assembly Cache through the native fusion enumerator. Both enumerations follow
 * the same loop: fetch each entry's display name with a size call followed by a fill call, then
 * parse it. GacAssemblyExists matches on name and optional version. GetLatestGACAssemblyFullName
 * keeps only the entries whose name matches case-insensitively and whose processor architecture
 * suits the current process, then returns the full display name with the highest version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using IxbeLix.Repository.Utilities.Native;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime;

namespace IxbeLix.Repository.Utilities
{
	/// <summary>
	/// Manage assemblies in the Global Assembly Cache
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GacUtils
	{
		/// <summary>
		/// Whether a given assembly exists in the GAC
		/// </summary>
		/// <param name="assemblyName"></param>
		/// <param name="assemblyVersion"></param> 
		/// <returns></returns>
		public static bool GacAssemblyExists(string assemblyName, Version assemblyVersion)
		{
			var assemblies = GetAllGacAssemblies();
			foreach (var name in assemblies)
			{
				// The name match is case-sensitive and ordinal here; a null version accepts any
				// version, otherwise the versions must be equal.
				if (name.Name == assemblyName )
				{
					if(assemblyVersion == null)
					{
						return true;
					}
					else if(assemblyVersion == name.Version)
					{
						return true;
					}
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static AssemblyName[] GetAllGacAssemblies()
		{
			IAssemblyEnum enumerator;
			CreateAssemblyEnum(out enumerator, IntPtr.Zero, null, ASM_CACHE_FLAGS.ASM_CACHE_GAC, IntPtr.Zero);
			IAssemblyName asmCurrent; // current assembly name found in iterator

			var assemblies = new List<AssemblyName>();
			// A non-zero return from GetNextAssembly ends the loop, which covers both the end of
			// the cache and an error.
			while (enumerator.GetNextAssembly(IntPtr.Zero, out asmCurrent, 0) == 0) // sequentially iterate over assemblies in gac
			{
				// get display name
				uint nChars = 0;
				// A first call with a null buffer only reports the needed length in nChars, and
				// the second call fills a buffer of that size.
				asmCurrent.GetDisplayName(null, ref nChars, 0);
				var sbname = new StringBuilder((int) nChars);
				asmCurrent.GetDisplayName(sbname, ref nChars, 0);
				string displayname = sbname.ToString();

				// Expects name, version, culture and public key token in that order; any display
				// name that does not match aborts the whole enumeration with an exception.
				Match m = new Regex(@"([^,]+),\s*Version=([^,]+),\s*Culture=([^,]+),\sPublicKeyToken=([^,]+)").Match(displayname);
				if (!m.Success)
				{
					throw new ApplicationException("DisplayName not of expected form: " + sbname);
				}

				var assemblyname = new AssemblyName
				                   	{
				                   		Name = m.Result("$1"),
				                   		Version = new Version(m.Result("$2")),
				                   	};
				assemblyname.SetPublicKeyToken(Encoding.ASCII.GetBytes(m.Result("$4")));
				
				assemblies.Add( assemblyname);
			}

			return assemblies.ToArray();
		}

		[DllImport("fusion.dll", EntryPoint = "CreateAssemblyEnum", PreserveSig = false)]
		internal static extern void CreateAssemblyEnum(out IAssemblyEnum ppEnum, IntPtr pUnkReserved, IAssemblyName pName, ASM_CACHE_FLAGS dwFlags, IntPtr pvReserved);

		/// <summary>
		/// Helper function to return the latest version of a given assembly name from the GAC.
		/// </summary>
		/// <param name="assemblyname"></param>
		/// <returns></returns>
		internal static string GetLatestGACAssemblyFullName(string assemblyname)
		{
			var list = new SortedList<Version, string>();
			IAssemblyEnum enumerator;
			CreateAssemblyEnum(out enumerator, IntPtr.Zero, null, ASM_CACHE_FLAGS.ASM_CACHE_GAC, IntPtr.Zero);
			IAssemblyName asmCurrent; // current assembly name found in iterator

			StringBuilder logMessage = new StringBuilder();

			while (enumerator.GetNextAssembly(IntPtr.Zero, out asmCurrent, 0) == 0) // sequentially iterate over assemblies in gac
			{
				// get display name
				uint nChars = 0;

				// Asking for the processor architecture in the display name lets AssemblyName
				// report it for the AssemblyMatchesProcess check.
				const ASM_DISPLAY_FLAGS asmFlags =
						ASM_DISPLAY_FLAGS.VERSION | ASM_DISPLAY_FLAGS.CULTURE | ASM_DISPLAY_FLAGS.PUBLIC_KEY_TOKEN | ASM_DISPLAY_FLAGS.PUBLIC_KEY | ASM_DISPLAY_FLAGS.PROCESSORARCHITECTURE;

				asmCurrent.GetDisplayName(null, ref nChars, asmFlags);
				var sbname = new StringBuilder((int) nChars);
				asmCurrent.GetDisplayName(sbname, ref nChars, asmFlags);
				string displayname = sbname.ToString();

				var asmName = new AssemblyName(displayname);

				if (string.IsNullOrWhiteSpace(asmName.Name))
				{
					throw new ApplicationException("DisplayName not of expected form: " + sbname);
				}

				// The comparison ignores case with invariant culture; only builds that suit the
				// current process are considered.
				if (StringComparer.InvariantCultureIgnoreCase.Equals(asmName.Name, assemblyname) && AssemblyMatchesProcess(asmName))
				{
					logMessage.Append(logMessage.Length > 0
						? $"{Environment.NewLine}Found '{asmName.FullName}, ProcessorArchitechture={asmName.ProcessorArchitecture}' in the Global Assembly Cache."
						: $"Found '{asmName.FullName}, ProcessorArchitechture={asmName.ProcessorArchitecture}' in the Global Assembly Cache.");

					// SortedList keeps the versions in ascending order, and Add throws
					// ArgumentException if two matching entries share a version.
					list.Add(asmName.Version, displayname);
				}
			}

			// The message is logged only when something matched; with no match the method returns
			// null without logging.
			if (list.Count > 0)
			{
				Global.Log.LogInformation("GacUtils", logMessage.ToString);

				// Choose from the end of the sorted list; the one with the highest version number.
				return list[list.Keys[list.Count - 1]];
			}

			return null;
		}

		private static bool AssemblyMatchesProcess(AssemblyName assemblyName)
		{
			var processorArchitecture = assemblyName.ProcessorArchitecture;

			// Architecture-neutral builds, and those that report no architecture, are accepted for
			// any process.
			if (processorArchitecture == ProcessorArchitecture.None
			    || processorArchitecture.HasFlag(ProcessorArchitecture.MSIL))
				return true;

			// A 64-bit process needs an Amd64 or IA64 build, and a 32-bit process needs an X86
			// build.
			if(Environment.Is64BitProcess && !processorArchitecture.HasFlag(ProcessorArchitecture.Amd64) && !processorArchitecture.HasFlag(ProcessorArchitecture.IA64))
				return false;

			if (!Environment.Is64BitProcess && !processorArchitecture.HasFlag(ProcessorArchitecture.X86))
				return false;

			return true;
		}
	}
}
