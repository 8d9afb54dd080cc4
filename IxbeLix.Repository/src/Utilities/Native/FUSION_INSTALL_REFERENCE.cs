using System;
using System.Runtime.InteropServices;

namespace IxbeLix.Repository.Utilities.Native
{
	/// <summary>
	/// Names the application that holds a reference to an assembly in the global assembly cache;
	/// the layout must match the native structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct FUSION_INSTALL_REFERENCE
	{
		public uint cbSize;
		public uint dwFlags;
		public Guid guidScheme;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string szIdentifier;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string szNonCannonicalData;
	}
}
