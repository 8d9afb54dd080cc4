using System.Runtime.InteropServices;

namespace IxbeLix.Repository.Utilities.Native
{
	/// <summary>
	/// What IAssemblyCache.QueryAssemblyInfo reports about an installed assembly; the layout must
	/// match the native structure. Set cbAssemblyInfo, and for the path a buffer of cchBuf
	/// characters, before the call.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct ASSEMBLY_INFO
	{
		public uint cbAssemblyInfo;
		public uint dwAssemblyFlags;
		public ulong uliAssemblySizeInKB;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszCurrentAssemblyPathBuf;
		public uint cchBuf;
	}
}
