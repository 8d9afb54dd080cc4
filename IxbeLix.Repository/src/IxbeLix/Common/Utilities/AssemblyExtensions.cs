using System.Reflection;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Assembly helpers.
	/// </summary>
	public static class AssemblyExtensions
	{
		/// <summary>
		/// The file version of the assembly, or its assembly version when it has no file
		/// version.
		/// </summary>
		public static string RetrieveAssemblyFileVersion(this Assembly assembly)
		{
			var attribute = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
			return attribute != null ? attribute.Version : assembly.GetName().Version.ToString();
		}
	}
}
