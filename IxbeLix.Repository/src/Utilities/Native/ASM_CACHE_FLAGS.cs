/*
 * Bit flags for assembly cache kinds; the values 1, 2 and 4 combine by OR, so for example ZAP with
 * GAC is 3.
 */
using System;

namespace IxbeLix.Repository.Utilities.Native
{
	[Flags]
	enum ASM_CACHE_FLAGS
	{
		ASM_CACHE_ZAP = 0x1,
		ASM_CACHE_GAC = 0x2,
		ASM_CACHE_DOWNLOAD = 0x4
	}
}
