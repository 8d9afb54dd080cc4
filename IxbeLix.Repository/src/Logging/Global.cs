using System.Reflection;
using IxbeLix.Common.Logging;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Process-wide things of the repository: its log and its file version.
	/// </summary>
	internal static class Global
	{
		/// <summary>
		/// The repository's log, named after the repository assembly so its entries can be told
		/// apart from the host application's.
		/// </summary>
		public static readonly Log Log = new Log(typeof(Global).Assembly.GetName().Name);

		/// <summary>
		/// The file version of the repository assembly (its assembly version when it has no
		/// file version).
		/// </summary>
		public static string AssemblyFileVersion
		{
			get
			{
				Assembly assembly = typeof(Global).Assembly;
				var attribute = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
				return attribute != null ? attribute.Version : assembly.GetName().Version.ToString();
			}
		}
	}
}
