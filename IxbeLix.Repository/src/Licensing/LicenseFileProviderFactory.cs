/*
 * Always returns the Windows license file provider, wired to an environment-variable provider that
 * decodes data URIs with a new DataUriParser.
 */
namespace IxbeLix.Repository.Licensing
{
	internal static class LicenseFileProviderFactory
	{
		public static ILicenseFileProvider GetLicenseFileProvider(IComputer computer, IFileSystem filesystem)
		{
			var environmentVariableProvider = new LicenseEnvironmentVariableProvider(new DataUriParser());
			return new LicenseFileProviderWindows(computer, filesystem, environmentVariableProvider);
		}
	}
}
