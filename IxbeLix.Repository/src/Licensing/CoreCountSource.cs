/*
 * Records how a core count was found. Unknown, value 0, is the default when nothing is set.
 */
namespace IxbeLix.Repository.Licensing
{
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public enum CoreCountSource
	{
		Unknown = 0,
		Win32 = 1,
		Wmi = 2,
		EnvironmentProcessorCount = 3,
		LinuxProcCpuInfo = 4,
		MacOsProcCpuInfo = 5,
	}
}
