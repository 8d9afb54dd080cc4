/*
 * COM interface for one assembly name, whose members bind to the vtable in declaration order.
 * Every method returns a raw HRESULT under PreserveSig, so callers check the int. Properties pass
 * through IntPtr buffers with a size argument, and names fill a caller's StringBuilder.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace IxbeLix.Repository.Utilities.Native
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("CD193BC0-B4BC-11D2-9833-00C04FC31D2E")]
	interface IAssemblyName
	{
		[PreserveSig]
		int SetProperty(
		ASM_NAME PropertyId,
		IntPtr pvProperty,
		uint cbProperty);

		/// <summary>
		/// pcbProperty is passed by ref, so the callee can read the size it is given and write one
		/// back.
		/// </summary>
		[PreserveSig]
		int GetProperty(
		ASM_NAME PropertyId,
		IntPtr pvProperty,
		ref uint pcbProperty);

		[PreserveSig]
		int Finalize();

		/// <summary>
		/// The StringBuilder is marshaled as an out wide string; its capacity bounds how much the
		/// callee can write.
		/// </summary>
		[PreserveSig]
		int GetDisplayName(
		[Out(), MarshalAs(UnmanagedType.LPWStr)]
			System.Text.StringBuilder szDisplayName,
			ref uint pccDisplayName,
		ASM_DISPLAY_FLAGS dwDisplayFlags);

		[PreserveSig]
		int BindToObject(
		ref Guid refIID,
		[MarshalAs(UnmanagedType.IUnknown)]
			object pUnkSink,
			[MarshalAs(UnmanagedType.IUnknown)]
			object pUnkContext,
			[MarshalAs(UnmanagedType.LPWStr)] string szCodeBase,
		Int64 llFlags,
		IntPtr pvReserved,
		uint cbReserved,
		out IntPtr ppv);

		[PreserveSig]
		int GetName(
		ref uint lpcwBuffer,
		[Out(), MarshalAs(UnmanagedType.LPWStr)]
			System.Text.StringBuilder pwzName);

		[PreserveSig]
		int GetVersion(
		out uint pdwVersionHi,
		out uint pdwVersionLow);

		[PreserveSig]
		int IsEqual(
		IAssemblyName pName,
		ASM_CMP_FLAGS dwCmpFlags);

		[PreserveSig]
		int Clone(out IAssemblyName pName);
	}
}
