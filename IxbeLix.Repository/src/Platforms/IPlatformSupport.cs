/*
 * Reports whether a platform is supported, giving a build error message through an out parameter.
 */
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Platforms
{
	internal interface IPlatformSupport
	{
		bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error);
	}
}
