using System.Globalization;
using System.Resources;

namespace IxbeLix.Common.Resources
{
	/// <summary>
	/// Reads the localized strings named in ResourceStrings from the embedded ResourceStrings.resx.
	/// </summary>
	internal static class ResourceLoader
	{
		private static readonly ResourceManager _resourceManager =
			new ResourceManager("IxbeLix.Repository.IxbeLix.Common.Resources.ResourceStrings", typeof(ResourceLoader).Assembly);

		/// <summary>
		/// Returns the string stored under the given name for the current UI culture.
		/// </summary>
		internal static string GetString(string name)
		{
			return _resourceManager.GetString(name, CultureInfo.CurrentUICulture);
		}
	}
}
