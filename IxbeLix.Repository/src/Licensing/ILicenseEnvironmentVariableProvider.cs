/*
 * Reads license XML from an environment variable; the result may be null.
 */
using IxbeLix.Annotations;

namespace IxbeLix.Repository.Licensing
{
	internal interface ILicenseEnvironmentVariableProvider
	{
		[CanBeNull]
		string GetLicenseXmlFromEnvironmentVariable();
	}
}
