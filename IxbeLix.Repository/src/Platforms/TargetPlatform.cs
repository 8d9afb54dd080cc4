/*
 * Bit flags for target platforms. AllPlatforms is IxbeLix | JavaScript, value 3, and carries a
 * display name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IxbeLix.Repository.Platforms
{
    [Flags]
    public enum TargetPlatform
    {
        IxbeLix = 0x1,
        JavaScript = 0x2,
		[Display(Name = "All Platforms")]
		AllPlatforms = IxbeLix |JavaScript
    }
}
