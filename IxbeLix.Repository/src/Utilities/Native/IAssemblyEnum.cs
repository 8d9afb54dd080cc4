/*
 * COM enumerator whose GetNextAssembly returns one IAssemblyName per call through an out
 * parameter. Together with Reset and Clone, every method returns a raw HRESULT int under
 * PreserveSig.
 */
using System;

using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace IxbeLix.Repository.Utilities.Native
{
	[ComImport]
	[Guid("21B8916C-F28E-11D2-A473-00C04F8EF448")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IAssemblyEnum
	{
		[PreserveSig]
		int GetNextAssembly(
		IntPtr pvReserved,
		out IAssemblyName ppName,
		uint dwFlags);

		[PreserveSig]
		int Reset();
		[PreserveSig]
		int Clone(out IAssemblyEnum ppEnum);
	}
}
