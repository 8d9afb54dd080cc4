/*
 * COM interface for a cache item with stream creation, commit and abort calls; lacking
 * PreserveSig, each call turns a failing HRESULT into an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace IxbeLix.Repository.Utilities.Native
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("9E3AAEB4-D1CD-11D2-BAB9-00C04F8ECEAE")]
	interface IAssemblyCacheItem
	{
		void CreateStream(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszStreamName, uint dwFormat, uint dwFormatFlags, out System.Runtime.InteropServices.UCOMIStream ppIStream, ref Int64 puliMaxSize);
		void Commit(uint dwFlags, out Int64 pulDisposition);
		void AbortItem();
	}
}
