using System;

namespace IxbeLix.Repository.Utilities.Native
{
	/// <summary>
	/// Bit flags choosing which parts IAssemblyName.GetDisplayName puts in the display name.
	/// </summary>
	[Flags]
	enum ASM_DISPLAY_FLAGS
	{
		VERSION = 0x1,
		CULTURE = 0x2,
		PUBLIC_KEY_TOKEN = 0x4,
		PUBLIC_KEY = 0x8,
		CUSTOM = 0x10,
		PROCESSORARCHITECTURE = 0x20,
		LANGUAGEID = 0x40
	}
}
