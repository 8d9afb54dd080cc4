using System;
using System.IO;
using System.Linq;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// AppDomain helpers.
	/// </summary>
	public static class AppDomainUtility
	{
		/// <summary>
		/// The folder of the current AppDomain that holds the IxbeLix assemblies: the base
		/// directory, or one of its private bin folders (as in a web application). An empty
		/// string when none of them holds them.
		/// </summary>
		public static string GetAppDomainBinDir()
		{
			AppDomain domain = AppDomain.CurrentDomain;
			string baseDirectory = domain.BaseDirectory ?? string.Empty;
			string assemblyFileName = Path.GetFileName(typeof(AppDomainUtility).Assembly.Location);

			var candidates = new[] { baseDirectory }.Concat(
				(domain.RelativeSearchPath ?? string.Empty)
					.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(path => Path.Combine(baseDirectory, path)));

			foreach (string candidate in candidates)
			{
				if (!string.IsNullOrEmpty(assemblyFileName) && File.Exists(Path.Combine(candidate, assemblyFileName)))
					return candidate;
			}
			return string.Empty;
		}
	}
}
