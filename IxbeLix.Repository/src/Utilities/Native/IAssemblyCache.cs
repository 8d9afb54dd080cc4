/*
 * Imports a COM interface, by its Guid, for managing cached assemblies. Members bind to vtable
 * slots in declaration order, so reordering them breaks calls. PreserveSig makes each method
 * return the raw HRESULT as an int rather than throw, so callers must test it.
 */
using System;

using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace IxbeLix.Repository.Utilities.Native
{
	[ComImport]
	[Guid("E707DCDE-D1CD-11D2-BAB9-00C04F8ECEAE")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IAssemblyCache
	{
		/// <summary>
		/// pulDisposition reports the outcome through an out parameter, beside the returned
		/// HRESULT.
		/// </summary>
		[PreserveSig]
		int UninstallAssembly(
		uint dwFlags,
		[MarshalAs(UnmanagedType.LPWStr)]string pszAssemblyName,
		[MarshalAs(UnmanagedType.LPArray)]FUSION_INSTALL_REFERENCE[] pRefData,
		out uint pulDisposition);

		[PreserveSig]
		int QueryAssemblyInfo(uint dwFlags,
		[MarshalAs(UnmanagedType.LPWStr)]string pszAssemblyName,
		ref ASSEMBLY_INFO pAsmInfo);

		[PreserveSig()]
		int CreateAssemblyCacheItem(uint dwFlags, IntPtr pvReserved, out IAssemblyCacheItem ppAsmItem, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);

		[PreserveSig()]
		int CreateAssemblyScavenger([MarshalAs(UnmanagedType.IUnknown)]out object ppAsmScavenger);

		[PreserveSig()]
		int InstallAssembly(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath, [MarshalAs(UnmanagedType.LPArray)] FUSION_INSTALL_REFERENCE[] pRefData);
	}
}
